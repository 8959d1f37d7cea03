using System;
using System.ComponentModel;

namespace Velbebex.Windows.Forms;

/// <summary>
///   Provides a base class for a custom <see cref="TypeDescriptionProvider" /> that modifies
///   type behavior associated with a class within a segment of a class hierarchy.
/// </summary>
/// <remarks>
///   The description provider system is a technique for augmenting and replacing type behavior
///   at run time. This technique allows the run-time type information of an object instance to
///   be replaced with arbitrary types and for custom property, event, and attribute information
///   to be replaced or augmented. This allows custom descriptors to be generated for a specific
///   class or object instance, allowing a control designer to redefine the type of another control.
/// </remarks>
/// <typeparam name="TAbstract">The target type or interface to modify.</typeparam>
/// <typeparam name="TConcreteBase">The concrete type to use for all instance of TAbstract.</typeparam>
public class AbstractControlDescriptionProvider<TAbstract, TConcreteBase> : TypeDescriptionProvider
{
   /// <summary>
   ///   Initializes a new instance of the <see cref="AbstractControlDescriptionProvider{TAbstract, TConcreteBase}" /> class.
   /// </summary>
   public AbstractControlDescriptionProvider() : base(
      TypeDescriptor.GetProvider(typeof(TAbstract)))
   {
   }

   /// <summary>
   ///   Gets the type to use for reflection of a particular type and instance.
   /// </summary>
   /// <param name="objectType">
   ///   The type of object for which to retrieve a custom type description.
   /// </param>
   /// <param name="instance">An instance of <paramref name="objectType" />. This can be null.</param>
   /// <returns>
   ///   An object that implements ICustomTypeDescriptor and contains type information about the
   ///   specified object that can be used for reflection.
   /// </returns>
   public override Type GetReflectionType(Type objectType, object instance)
   {
      // Only the exact TAbstract type is redirected. Derived and unrelated types go to the parent
      // provider captured in the constructor. Reflection then sees TConcreteBase in place of
      // TAbstract, so a designer can work with a type it is able to create.
      return objectType != typeof(TAbstract) ? base.GetReflectionType(objectType, instance) : typeof(TConcreteBase);
   }

   /// <summary>
   ///   Creates an instance of the specified type.
   /// </summary>
   /// <param name="provider">An IServiceProvider that the type provider can use to create the type.</param>
   /// <param name="objectType">The type to create.</param>
   /// <param name="argTypes">The constructor signature to use.</param>
   /// <param name="args">The arguments to the constructor.</param>
   /// <returns>
   ///   An instance of the specified type, or a null value if the type could not be
   ///   created. This method may return a null instance if the provided arguments are
   ///   incorrect or do not match any of the constructors for the type.
   /// </returns>
   public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes,
      object[]? args)
   {
      // The type is swapped before delegating, so the parent provider builds TConcreteBase. That
      // type must offer a constructor matching argTypes and args; requests for any other type pass
      // through unchanged.
      if (objectType == typeof(TAbstract))
         objectType = typeof(TConcreteBase);

      // The null-forgiving operators only silence nullable warnings; a null result from the base
      // is still returned unchanged.
      return base.CreateInstance(provider, objectType, argTypes!, args)!;
   }
}
