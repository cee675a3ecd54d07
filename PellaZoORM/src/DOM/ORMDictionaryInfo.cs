/*
 * Empty serializable class with only a parameterless constructor; it carries no data.
 */
using System;

namespace PellaZo.ORM.DOM
{
	/// <summary>
	/// 字典信息
	/// </summary>
	[Serializable]
	public class ORMDictionaryInfo
	{
		public ORMDictionaryInfo()
		{
		}
	}
}
