using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;

using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.ProgressBars;

/// <summary>
/// User control to display a progress bar.
/// </summary>
internal class ProgressBarControl : UserControl
{
   /// <summary>
   /// String resource ID of text to be displayed on this button.
   /// </summary>
   public static readonly DependencyProperty ResourceIdProperty;

   /// <summary>
   /// Value to be displayed by progress-bar control.
   /// </summary>
   public static readonly DependencyProperty ProgressProperty;

   /// <summary>
   /// Maximum value to be displayed by progress-bar control.
   /// </summary>
   public static readonly DependencyProperty MaximumProperty;

   /// <summary>
   /// Static constructor to instantiate dependency properties.
   /// </summary>
   static ProgressBarControl()
   {
      // Each getter lookup below throws if its property is renamed or removed, so a rename fails
      // at type load rather than registering a wrong name.
      var parameter = Expression.Parameter(typeof(ProgressBarControl), "x");

      var getResourceIdMethod = typeof(ProgressBarControl).GetMethod("get_ResourceId") ?? throw new NullReferenceException();

      var resourceIdMemberexpression = Expression.Property(parameter, getResourceIdMethod);

      // WPF binding needs the registered name to match the CLR property. The default is "" so the
      // string cast in the getter never sees null unless null is set explicitly.
      ProgressBarControl.ResourceIdProperty = DependencyProperty.Register(Expression.Lambda<Func<ProgressBarControl, object?>>(resourceIdMemberexpression, parameter).GetPropertyNameFromTypedExpression(), typeof(string), typeof(ProgressBarControl), new PropertyMetadata(""));

      parameter = Expression.Parameter(typeof(ProgressBarControl), "x");

      var getProgressMethod = typeof(ProgressBarControl).GetMethod("get_Progress") ?? throw new NullReferenceException();

      var progressMemberexpression = Expression.Property(parameter, getProgressMethod);

      // Progress is a double, so it must be boxed to fit a lambda that returns object. ResourceId
      // is a string and needs no conversion.
      var progressConvertExpression = Expression.Convert(progressMemberexpression, typeof(object));

      // The default must be a double literal, because WPF rejects a default whose type differs
      // from the registered type; an int 0 would throw here.
      ProgressBarControl.ProgressProperty = DependencyProperty.Register(Expression.Lambda<Func<ProgressBarControl, object?>>(progressConvertExpression, parameter).GetPropertyNameFromTypedExpression(), typeof(double), typeof(ProgressBarControl), new PropertyMetadata(0.0));

      parameter = Expression.Parameter(typeof(ProgressBarControl), "x");

      var getMaximumMethod = typeof(ProgressBarControl).GetMethod("get_Maximum") ?? throw new NullReferenceException();

      var maximumMemberExpression = Expression.Property(parameter, getMaximumMethod);

      var maximumConvertExpression = Expression.Convert(maximumMemberExpression, typeof(object));

      // Progress runs from 0 up to this default of 100.0 unless Maximum is set.
      ProgressBarControl.MaximumProperty = DependencyProperty.Register(Expression.Lambda<Func<ProgressBarControl, object?>>(maximumConvertExpression, parameter).GetPropertyNameFromTypedExpression(), typeof(double), typeof(ProgressBarControl), new PropertyMetadata(100.0));
   }

   /// <summary>
   /// String resource ID used to determine text to be displayed on this
   /// button. 
   /// </summary>
   public string ResourceId
   {
      get => (string)this.GetValue(ProgressBarControl.ResourceIdProperty);
      set => this.SetValue(ProgressBarControl.ResourceIdProperty, value);
   }

   /// <summary>
   /// Value to be displayed by progress-bar control.
   /// </summary>
   public double Progress
   {
      get => (double)this.GetValue(ProgressBarControl.ProgressProperty);
      set => this.SetValue(ProgressBarControl.ProgressProperty, value);
   }

   /// <summary>
   /// Maximum value to be displayed by progress-bar control.
   /// </summary>
   public double Maximum
   {
      get => (double)this.GetValue(ProgressBarControl.MaximumProperty);
      set => this.SetValue(ProgressBarControl.MaximumProperty, value);
   }

   /// <summary>
   /// Constructs an instance of type <see cref="ProgressBarControl"/>
   /// </summary>
   public ProgressBarControl()
   {
   }
}
