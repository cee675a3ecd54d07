using System.ComponentModel;

namespace PellaZo.ORM
{
	/// <summary>
	/// 在属性窗口中展开 ORMConfig 的设置
	/// </summary>
	public class ORMConfigTypeConverter : ExpandableObjectConverter
	{
	}
}
