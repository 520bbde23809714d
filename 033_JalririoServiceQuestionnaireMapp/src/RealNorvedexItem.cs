/*
 * Presents a macro-API item through INorvedexItem: the base wrapper holds the item, RealItem casts
 * it back, and each call forwards to it and wraps any item, root or wizard context it returns in a
 * new wrapper. Function calls always hand over six positional arguments.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;
using System;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Wraps a NorvedexItem. Functions take up to six arguments, passed on by position.
    /// </summary>
    internal class RealNorvedexItem : RealNorvedexWrapperObject, INorvedexItem
    {
        private NorvedexItem RealItem { get { return (NorvedexItem)this.RealWrapperObject; } }

        public RealNorvedexItem(NorvedexItem realItem) : base(realItem)
        {
        }

        public INorvedexRoot Root
        {
            get
            {
                return new RealNorvedexRoot(this.RealItem.Root);
            }
        }

        /// <summary>
        /// Pads missing positions with null, so CallFunction("f", a, b) passes (a, b, null, null,
        /// null, null); arguments past the sixth are not read.
        /// </summary>
        private static object Argument(object[] args, int position)
        {
            return position < args.Length ? args[position] : null;
        }

        public INorvedexItem CallFunction(string functionId, params object[] args)
        {
            return new RealNorvedexItem(this.RealItem.CallFunction<NorvedexItem>(functionId, Argument(args, 0), Argument(args, 1), Argument(args, 2),
                Argument(args, 3), Argument(args, 4), Argument(args, 5)));
        }

        public bool CallFunctionValue(string functionId, params object[] args)
        {
            // Convert.ToBoolean turns the untyped result into bool, and a null result gives false.
            return Convert.ToBoolean(this.RealItem.CallFunction(functionId, Argument(args, 0), Argument(args, 1), Argument(args, 2),
                Argument(args, 3), Argument(args, 4), Argument(args, 5)));
        }

        public string CallFunctionString(string functionId, params object[] args)
        {
            // The null-conditional returns null for a null result instead of throwing.
            return this.RealItem.CallFunction(functionId, Argument(args, 0), Argument(args, 1), Argument(args, 2),
                Argument(args, 3), Argument(args, 4), Argument(args, 5))?.ToString();
        }

        public INorvedexWizardContext CallWizardContext(string wizardId)
        {
            return new RealWizardContext(this.RealItem.CallFunction<NorvedexWizardContext>(wizardId));
        }
    }
}
