/*
 * Marks an entity's key property. Load sets KeyField and adds a default ID generation setting.
 */
using System;

namespace PellaZo.ORM
{
	/// <summary>
	/// 指示为实体的KEY属性的特性 
	/// 支持自动生成实体KEY
	/// XML文件不支持同时存在多个主键属性(支持一个主键除外)
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ORMKeyFieldAttribute : Attribute
	{
		public ORMKeyFieldAttribute()
		{
		}
	}
}
