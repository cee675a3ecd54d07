/*
 * Holds the ORM's runtime settings in one mutable, serializable object that is shown through a
 * custom type converter. Each setting starts from a field initializer, and Clone copies all five
 * fields into a fresh instance, so changes to the copy leave the original untouched.
 */
using System;
using System.Data.Common;
using System.ComponentModel;

namespace PellaZo.ORM {
	[Serializable()]
	[TypeConverter(typeof(PellaZo.ORM.ORMConfigTypeConverter))]
	public class ORMConfig:ICloneable {
		#region Default.
		/// <summary>
		/// Keep these initial values equal to the DefaultValue attributes below, since designers
		/// and serializers compare against those attributes to decide whether a value changed.
		/// </summary>
		ORMBufferLevel _BufferLevel=ORMBufferLevel.Specify;
		ParameterStyle _ParameterStyle=ParameterStyle.SQLServerStyle;
		bool _DebugMode=false;
		bool _EnableDelayLoad=true;
		bool _ThrowDynamicCompilerError=true;
		public ORMConfig() {}
		#endregion
		#region ORM Properties.
		[DefaultValue(ORMBufferLevel.Specify)]
		public ORMBufferLevel BufferLevel { get { return _BufferLevel; } set{ _BufferLevel=value; } }
		[DefaultValue(ParameterStyle.SQLServerStyle)]
		public ParameterStyle ParameterStyle { get { return _ParameterStyle; } set {_ParameterStyle=value; } }
		[DefaultValue(false)]
		public bool DebugMode { get { return _DebugMode; } set { _DebugMode=value; } }
		[DefaultValue(true)]
		public bool EnableDelayLoad { get { return _EnableDelayLoad; } set {_EnableDelayLoad=value; } }
		[DefaultValue(true)]
		public bool ThrowDynamicCompilerError { get { return _ThrowDynamicCompilerError; } set {_ThrowDynamicCompilerError=value; } }
		#endregion
		#region ICloneable 成员
		/// <summary>
		/// Any new field must be copied here too, or clones fall back to its initializer.
		/// </summary>
		object ICloneable.Clone() {
			ORMConfig cfg=new ORMConfig();
			cfg._EnableDelayLoad=_EnableDelayLoad;
			cfg._BufferLevel=_BufferLevel;
			cfg._ParameterStyle=_ParameterStyle;
			cfg._DebugMode=_DebugMode;
			cfg._ThrowDynamicCompilerError=_ThrowDynamicCompilerError;
			return cfg;
		}
		public ORMConfig Clone() {
			return (ORMConfig)((ICloneable)this).Clone();
		}

		#endregion
	}
}
