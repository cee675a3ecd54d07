namespace PellaZo.ORM {
    using System.Reflection;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ORMStrings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ORMStrings() {
        }

        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Created lazily on first use without locking. A race can create two managers, but
                // both load the same resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PellaZo.ORM.ORMStrings", typeof(ORMStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            // Null means the current UI culture of the calling thread is used for each lookup.
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   查找类似 Error:{0} 的本地化字符串。
        /// </summary>
        internal static string DynamicCompilerError_Message {
            get {
                return ResourceManager.GetString("DynamicCompilerError_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 不支持该方法调用 的本地化字符串。
        /// </summary>
        internal static string NotSupported_Name {
            get {
                return ResourceManager.GetString("NotSupported_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Not Support DelayLoad Load 的本地化字符串。
        /// </summary>
        internal static string NotSupportedDelayLoad_Name {
            get {
                return ResourceManager.GetString("NotSupportedDelayLoad_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Property Must be a virtual override 的本地化字符串。
        /// </summary>
        internal static string PropertyMustBeVirtualOverride_Name {
            get {
                return ResourceManager.GetString("PropertyMustBeVirtualOverride_Name", resourceCulture);
            }
        }
    }
}
