/*
 * Carries the state that one ORM operation shares: an object buffer, the command being built, the
 * parameter style and the engine. The constructor takes the parameter style from the engine's
 * configuration. The Command and Framework setters both set the command's Framework to the
 * context's engine, keeping the two in step.
 */
using System;

namespace PellaZo.ORM
{
    /// <summary>
    /// 描述ORM的上下文信息
    /// </summary>
    public class ORMContext
    {

        private ORMInstanceBuffer _Buffer = new ORMInstanceBuffer();
        private ORMDBCommand _Command = new ORMDBCommand();
        private ParameterStyle _ParameterStyle = ParameterStyle.SQLServerStyle;
        private ORMEngine _Framework =null;
        /// <summary>
        /// When true, FillDBCommand builds command text from property descriptors and needs no
        /// instance; the flag is internal, so only this assembly can switch it.
        /// </summary>
        internal bool ForGenerateCode = false;

        /// <summary>
        /// 创建ORMContext实例
        /// </summary>
        /// <param name="work"></param>
        public ORMContext( ORMEngine work )
        {
            // With a null engine the context keeps SQLServerStyle and has no engine; one can be
            // supplied later through Framework.
            if( work != null )
            {
                _Framework = work;
                _ParameterStyle = work.Config.ParameterStyle;
                _Command.Framework = work;
            }
        }

        /// <summary>
        /// 对象缓冲区
        /// </summary>
        public ORMInstanceBuffer Buffer
        {
            get { return _Buffer; }
            set { _Buffer = value; }
        }
        
        /// <summary>
        /// 执行的数据操作对象指令
        /// </summary>
        public ORMDBCommand Command
        {
            get { return _Command; }
            set 
            { 
                _Command = value;
                if( _Command != null )
                {
                    _Command.Framework = _Framework;
                }
            }
        }

        /// <summary>
        /// 参数样式
        /// </summary>
        public ParameterStyle ParameterStyle
        {
            get { return _ParameterStyle; }
            set { _ParameterStyle = value; }
        }

        /// <summary>
        /// ORM引擎
        /// </summary>
        public ORMEngine Framework
        {
            get { return _Framework; }
            set { _Framework = value; _Command.Framework = value; }
        }

    }

}
