using System.Collections.Generic;
using MelnoZa.Common.Options;

namespace MelnoZa.Common.Interfaces
{
   /// <summary>
   /// The interface for the HellCat environment shared options.
   /// </summary>
   public interface ICommonOptions
   {
      /// <summary>
      /// Is the constructed object valid?
      /// </summary>
      bool Valid { get; set; }

      /// <summary>
      /// The count of the options.
      /// </summary>
      int Count { get; }

      /// <summary>
      /// The optionkeys are exposed here.
      /// </summary>
      IEnumerable<string> Keys { get; }

      /// <summary>
      /// Gets the value of MeasurementSystem.
      /// </summary>
      MeasurementSystems MeasurementSystemValue { get; }

      /// <summary>
      /// Gets an option from the collection with a certain key fragment.
      /// If there is no option with the key fragment, the method returns null.
      /// Example of a key fragment: "MeasurementSystem"
      /// </summary>
      /// <param name="key"></param>
      Option Option(string key);

      /// <summary>
      /// Gets the value of an option from the collection with a certain key fragment
      /// cast to a certain type (the generic type that is usually implied in the code).
      /// If the option cannot be found, the method either returns the supplied
      /// default value or default(T) (namely zero or null).
      /// </summary>
      /// <typeparam name="T">The type of the variable.</typeparam>
      /// <param name="key">The key of the option in question.</param>
      /// <param name="defaultValue">The value to return if the option cannot be
      /// found. If this parameter is omitted either zero or null will be returned
      /// depending on the type of the generic type <c>T</c>.</param>
      T GetOptionValueOrDefaultValue<T>(string key, T defaultValue);

      /// <summary>
      /// Reset all options to default values.
      /// </summary>
      void ResetAllOptionsToDefaultValues();

      /// <summary>
      /// Trygets an option with a specific type from the collection with a certain key fragment.
      /// If there is no option with the key fragment, the method returns false.
      /// Example of a key fragment: "MeasurementSystem"
      /// </summary>
      /// <param name="key">The name of the option.</param>
      /// <param name="option">The option to set if this method returns true.</param>
      bool TryGetOption<T>(string key, out T option) where T : Option;

      /// <summary>
      /// Tries to get an option from the collection with a certain key fragment.
      /// If there is no option with the key fragment, the method returns false.
      /// Example of a key fragment: "MeasurementSystem"
      /// </summary>
      /// <param name="key">The name of the option.</param>
      /// <param name="option">The option to set if this method returns true.</param>
      bool TryGetOption(string key, out Option option);

      /// <summary>
      /// Tries to get the value of an option from the collection with a certain key fragment
      /// cast to a certain type (the generic type that is usually implied in the code).
      /// If the option cannot be found, the method returns false.
      /// </summary>
      /// <typeparam name="T">The type of the variable.</typeparam>
      /// <param name="key">The name of the option.</param>
      /// <param name="value">The value of the option.</param>
      bool TryGetOptionValue<T>(string key, out T value);

      /// <summary>
      /// Try to get the value of an option from the collection with the specified key.
      /// If the option cannot be found, the method returns false.
      /// </summary>
      /// <param name="key">The name of the option.</param>
      /// <param name="value">The value of the option.</param>
      bool TryGetOptionValue(string key, out object value);

      /// <summary>
      /// Gets the value of an option from the collection with the specified key.
      /// If the option can not be found, the method returns the parameter defaultValue.
      /// </summary>
      object GetOptionValueOrDefaultValue(string key, object defaultValue);

      /// <summary>
      /// Does the option exist?
      /// </summary>
      /// <param name="optionName">The name of the option.</param>
      bool Contains(string optionName);
   }
}
