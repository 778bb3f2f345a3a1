/*
 * Carries a proposed new field value, boxed as object, that is fixed at construction.
 */
namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldValidationArgs
    {
        public object NewValue { get; private set; }

        public FieldValidationArgs(object newValue)
        {
            NewValue = newValue;
        }
    }
}
