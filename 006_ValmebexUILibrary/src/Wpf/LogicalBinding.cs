/*
 * MultiBinding preset with a MultiBoolConverter that defaults to AND, whose operator is exposed as
 * Operation.
 */
using System;
using System.Windows.Data;

namespace Valmebex.UILibrary.Wpf
{
    public class LogicalBinding : MultiBinding
    {
        public MultiBoolConverter.Operator Operation
        {
            get
            {
                // Reads through the private Converter, which hides the base property inside this
                // class; this needs base.Converter to still be a MultiBoolConverter.
                return (Converter as MultiBoolConverter).Operation;
            }
            set
            {
                (Converter as MultiBoolConverter).Operation = value;
            }
        }

        private IMultiValueConverter Converter
        {
            get
            {
                return base.Converter;
            }

            set
            {
                base.Converter = value;
            }
        }

        public LogicalBinding()
        {
            Converter = new MultiBoolConverter();
            Operation = MultiBoolConverter.Operator.AND;
        }
    }
}
