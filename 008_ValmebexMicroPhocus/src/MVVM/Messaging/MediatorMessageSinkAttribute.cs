using System;

namespace Valmebex.MVVM.Messaging
{
    /// <summary>
    /// Marks a method that the mediator calls when a message with this key is posted. The method
    /// takes no argument or one, the posted argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MediatorMessageSinkAttribute : Attribute
    {
        public object MessageKey { get; private set; }

        public MediatorMessageSinkAttribute(object messageKey)
        {
            MessageKey = messageKey;
        }
    }
}
