/*
 * Marks a class, struct, enum or interface for ORM mapping, carrying an optional table name and a
 * buffered flag that default to null and false.
 */
using System;
using System.ComponentModel;
namespace PellaZo.ORM {
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	public class ORMTypeAttribute : Attribute {
		string strTableName=null;
		public ORMTypeAttribute() {
		}
		public ORMTypeAttribute(string tableName) {
			strTableName=tableName;
		}
		public string TableName {
			get {
				return strTableName;
			}
			set {
				strTableName=value;
			}
		}
		#region Extended Properties
		/// <summary>
		/// Matches its DefaultValue attribute, so change both together.
		/// </summary>
		bool _Buffered=false;
		[DefaultValue(false)]
		public bool Buffered {
			get {
				return _Buffered;
			}
			set {
				_Buffered=value;
			}
		}
		#endregion
	}
}
