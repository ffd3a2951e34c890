/*
 * Static helpers: one builds a sealed line template; the other evaluates JScript text through a
 * single engine created on first use and shared by every call.
 */
using System;

using System.Windows;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace C1.WPF.C1Chart.Extended
{
    internal class Utils
    {
        private static VsaEngine _engine;

        /// <summary>
        /// Sealing the template stops it from being changed after it is handed out.
        /// </summary>
        public static object CreatePETemplate (Type type)
        {
            DataTemplate dt = new DataTemplate();
            dt.VisualTree = new FrameworkElementFactory(typeof(Lines));
            DataTemplate res = dt;
            res.Seal();
            return res;
        }

        public static object EvalJS(string js)
        {
            return Microsoft.JScript.Eval.JScriptEvaluate(js, Engine);
        }

        private static VsaEngine Engine
        {
            get
            {
                if (_engine == null)
                {
                    _engine = VsaEngine.CreateEngine();
                }
                return _engine;
            }
        }
    }
}
