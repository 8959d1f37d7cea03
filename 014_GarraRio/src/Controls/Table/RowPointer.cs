using System.ComponentModel;

using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Table
{
    /// <summary>
    /// Represents a reference to a specific row within an underlying collection.
    /// </summary>
    /// <remarks>Use RowPointer to obtain or manipulate the data for a particular row without exposing the
    /// underlying collection directly. This class is typically used in scenarios involving collections with
    /// property-change notification, such as data binding in UI frameworks.</remarks>
    internal sealed class RowPointer : INotifyPropertyChanged
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="RowPointer" /> class.
        /// </summary>
        /// <param name="currentRow">
        ///     The current row.
        /// </param>
        public RowPointer(int currentRow)
        {
            // The index is fixed at construction and RowIndex has no setter, so this is the only
            // place it is assigned.
            this.RowIndex = currentRow;
        }

        #endregion

        /// <summary>
        /// Gets the current row index.
        /// </summary>
        public int RowIndex { get; }

        #region Public Events

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        ///     Raises the <see cref="PropertyChanged" /> event.
        /// </summary>
        public void OnPropertyChanged()
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot leave a null to invoke.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                // The event always names RowIndex, so listeners re-read that value even though
                // this instance never changes it.
                handler(this, new PropertyChangedEventArgs(RowIndexPropertyName));
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Defines the PropertyName for the <see cref="RowIndex"/> behaviour.
        /// </summary>
        public static string RowIndexPropertyName;

        static RowPointer()
        {
            // Runs once, before the type is first used, so the name is set before any instance can
            // raise the event. Taking it from the RowIndex expression rather than a literal keeps
            // it in step if the property is renamed.
            RowIndexPropertyName = ExpressionExtensions.GetPropertyNameFromTypedExpression<RowPointer>(obj => obj.RowIndex);
        }

        #endregion
    }
}
