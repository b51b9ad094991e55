/*
 * Lets XAML loading reach types and members that are not public by overriding the
 * InternalTypeHelper hooks with reflection calls. Each override performs one reflection operation
 * and returns its result directly, without checks of its own.
 */
namespace XamlGeneratedNamespace {
    using System;
    
    
    /// <summary>
    /// GeneratedInternalTypeHelper
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class GeneratedInternalTypeHelper : global::System.Windows.Markup.InternalTypeHelper {
        
        /// <summary>
        /// CreateInstance
        /// </summary>
        protected override object CreateInstance(global::System.Type type, global::System.Globalization.CultureInfo culture) {
            // Includes non-public constructors. Null binder and null arguments make reflection
            // choose the parameterless constructor, and the given culture is passed through.
            return global::System.Activator.CreateInstance(type, ((global::System.Reflection.BindingFlags)((((global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public) 
                            | global::System.Reflection.BindingFlags.NonPublic) 
                            | global::System.Reflection.BindingFlags.CreateInstance))), null, null, culture);
        }
        
        /// <summary>
        /// GetPropertyValue
        /// </summary>
        protected override object GetPropertyValue(global::System.Reflection.PropertyInfo propertyInfo, object target, global::System.Globalization.CultureInfo culture) {
            // Default flags with no index arguments read only non-indexed properties, with the
            // culture passed to reflection.
            return propertyInfo.GetValue(target, global::System.Reflection.BindingFlags.Default, null, null, culture);
        }
        
        /// <summary>
        /// SetPropertyValue
        /// </summary>
        protected override void SetPropertyValue(global::System.Reflection.PropertyInfo propertyInfo, object target, object value, global::System.Globalization.CultureInfo culture) {
            // Writes a non-indexed property the same way it is read above.
            propertyInfo.SetValue(target, value, global::System.Reflection.BindingFlags.Default, null, null, culture);
        }
        
        /// <summary>
        /// CreateDelegate
        /// </summary>
        protected override global::System.Delegate CreateDelegate(global::System.Type delegateType, object target, string handler) {
            // Invokes a non-public instance method named _CreateDelegate on the target with the
            // delegate type and handler name, and casts the result to Delegate. If the target's
            // type has no such method, reflection throws MissingMethodException.
            return ((global::System.Delegate)(target.GetType().InvokeMember("_CreateDelegate", ((global::System.Reflection.BindingFlags)((global::System.Reflection.BindingFlags.Instance | (global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.InvokeMethod)))), null, target, new object[] {
                        delegateType,
                        handler}, null)));
        }
        
        /// <summary>
        /// AddEventHandler
        /// </summary>
        protected override void AddEventHandler(global::System.Reflection.EventInfo eventInfo, object target, global::System.Delegate handler) {
            // Runs the event's add accessor on the target.
            eventInfo.AddEventHandler(target, handler);
        }
    }
}
