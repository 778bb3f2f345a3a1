using System;

namespace Valmebex.Commands.Fields
{
    /// <summary>
    /// Delegate to use to allow validation of fields
    /// </summary>
    public delegate bool FieldValidationCallback(object sender, FieldValidationArgs args);

   
}
