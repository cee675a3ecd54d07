/*
 * Marks a property as delay-loaded, which Load accepts only on virtual, overridable members.
 */
using System;

namespace PellaZo.ORM
{
	/// <summary>
	/// 属性指示的成员属性为资源属性 读库时不会加载
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ORMDelayAttribute:Attribute
	{
		public ORMDelayAttribute()
		{
		}
	}
}
