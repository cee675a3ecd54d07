/*
 * Assembly-level attribute, allowed many times, that names a query by Name together with its
 * command text and optional value and text column names. Only the name and command text are set by
 * the constructor; the other two are optional named arguments.
 */
using System;
using System.Reflection;


namespace PellaZo.ORM
{
	//匿名字典的定义接口

	[AttributeUsage(AttributeTargets.Assembly,AllowMultiple=true)]
	public class ORMDictionaryDefineAttribute : System.Attribute 
	{
		private string _Name = null;
		private string _CommandText = null;
		private string _ValueFieldName = null;
		private string _TextFieldName = null;

		public ORMDictionaryDefineAttribute(string name,string commandText)
		{
			_Name = name;
			_CommandText = commandText;
		}

		public string Name			
		{ 
			get { return _Name; }
			set { _Name = value; }
		} 

		public string CommandText		{ 
			get { return _CommandText; }
			set { _CommandText = value; }
		} 

		public string ValueFieldName	{ 
			get { return _ValueFieldName; }
			set { _ValueFieldName = value; }
		} 
		public string TextFieldName	
		{ 
			get { return _TextFieldName; }
			set { _TextFieldName = value; }
		} 
	}

}
