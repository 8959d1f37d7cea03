/*
 * Builds a fresh copy of a WPF Binding, MultiBinding or PriorityBinding, optionally pointing it at
 * a new source object. The original is never modified. WPF rejects changes to a binding once it is
 * in use, so retargeting one means building a new object. MultiBinding and PriorityBinding
 * children go through the same method with the same source, so every leaf Binding in a nested tree
 * picks up that source.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace Converters;

internal static class BindingCloner
{
    /// <summary>
    /// Any other BindingBase subclass reaches the NotSupportedException at the end.
    /// </summary>
    public static BindingBase CloneBinding
    (
        this BindingBase bindingBase, 
        object? source
    )
    {
        if (bindingBase is Binding originalBinding)
        {
            // Converter, culture, parameter and fallback objects are shared by reference with the
            // original, not duplicated.
            var clonedBinding = new Binding
            {
                AsyncState = originalBinding.AsyncState,

                BindingGroupName = originalBinding.BindingGroupName,

                BindsDirectlyToSource = originalBinding.BindsDirectlyToSource,

                Converter = originalBinding.Converter,

                ConverterCulture = originalBinding.ConverterCulture,

                ConverterParameter = originalBinding.ConverterParameter,

                FallbackValue = originalBinding.FallbackValue,

                IsAsync = originalBinding.IsAsync,

                Mode = originalBinding.Mode,

                NotifyOnSourceUpdated = originalBinding.NotifyOnSourceUpdated,

                NotifyOnTargetUpdated = originalBinding.NotifyOnTargetUpdated,

                NotifyOnValidationError = originalBinding.NotifyOnValidationError,

                Path = originalBinding.Path,

                StringFormat = originalBinding.StringFormat,

                TargetNullValue = originalBinding.TargetNullValue,

                UpdateSourceExceptionFilter = originalBinding.UpdateSourceExceptionFilter,

                UpdateSourceTrigger = originalBinding.UpdateSourceTrigger,

                ValidatesOnDataErrors = originalBinding.ValidatesOnDataErrors,

                ValidatesOnExceptions = originalBinding.ValidatesOnExceptions,

                XPath = originalBinding.XPath
            };

            // WPF throws if more than one of Source, ElementName and RelativeSource is set, so
            // exactly one branch assigns a source. A non-null source always wins. Otherwise
            // ElementName is kept when present, and RelativeSource is copied in the remaining
            // case.
            if (source is not null)
            {
                clonedBinding.Source = source;
            }
            else
            {
                if (originalBinding.ElementName is not null)
                {
                    clonedBinding.ElementName = originalBinding.ElementName;
                }
                else
                {
                    clonedBinding.RelativeSource = originalBinding.RelativeSource;
                }
            }

            // The clone's collection receives the same rule instances, so a rule object ends up
            // attached to both bindings.
            foreach (var validationRule in originalBinding.ValidationRules)
            {
                clonedBinding.ValidationRules.Add(validationRule);
            }

            return clonedBinding;
        }

        // A MultiBinding has no Path or source of its own, so only its converter and validation
        // settings are copied here. Its sources come from the cloned children.
        if (bindingBase is MultiBinding originalMultiBinding)
        {
            var clonedMultiBinding = new MultiBinding
            {
                BindingGroupName = originalMultiBinding.BindingGroupName,

                Converter = originalMultiBinding.Converter,

                ConverterCulture = originalMultiBinding.ConverterCulture,

                ConverterParameter = originalMultiBinding.ConverterParameter,

                FallbackValue = originalMultiBinding.FallbackValue,

                Mode = originalMultiBinding.Mode,

                NotifyOnSourceUpdated = originalMultiBinding.NotifyOnSourceUpdated,

                NotifyOnTargetUpdated = originalMultiBinding.NotifyOnTargetUpdated,

                NotifyOnValidationError = originalMultiBinding.NotifyOnValidationError,

                StringFormat = originalMultiBinding.StringFormat,

                TargetNullValue = originalMultiBinding.TargetNullValue,

                UpdateSourceExceptionFilter = originalMultiBinding.UpdateSourceExceptionFilter,

                UpdateSourceTrigger = originalMultiBinding.UpdateSourceTrigger,

                ValidatesOnDataErrors = originalMultiBinding.ValidatesOnDataErrors,

                ValidatesOnExceptions = originalMultiBinding.ValidatesOnExceptions
            };

            foreach (var validationRule in originalMultiBinding.ValidationRules)
            {
                clonedMultiBinding.ValidationRules.Add(validationRule);
            }

            foreach (var binding in originalMultiBinding.Bindings)
            {
                // Recursing passes the same source down. For example, a MultiBinding of two
                // Bindings gives two cloned children, both with Source set when source is
                // non-null.
                clonedMultiBinding.Bindings.Add(binding.CloneBinding(source));
            }

            return clonedMultiBinding;
        }

        if (bindingBase is PriorityBinding originalPriorityBinding)
        {
            // Only these four properties are carried over, so any other settings on the
            // PriorityBinding itself keep their defaults in the clone. The child order is kept,
            // and it decides which child has priority.
            var clonedPriorityBinding = new PriorityBinding
            {
                BindingGroupName = originalPriorityBinding.BindingGroupName,

                FallbackValue = originalPriorityBinding.FallbackValue,

                StringFormat = originalPriorityBinding.StringFormat,

                TargetNullValue = originalPriorityBinding.TargetNullValue
            };

            foreach (var binding in originalPriorityBinding.Bindings)
            {
                clonedPriorityBinding.Bindings.Add(binding.CloneBinding(source));
            }

            return clonedPriorityBinding;
        }

        // Reached only when bindingBase matches none of the three handled types.
        throw new NotSupportedException("Cant clone binding of unknown type");
    }
}
