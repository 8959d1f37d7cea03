/*
 * Combines a tyre selection box and two labels into one WinForms editor whose bindings read from a
 * TireEditorViewModel assigned through DataContext. The selection box's validity changes are
 * raised again as this control's IsValidChanged, with the editor as sender. TextAlign spreads a
 * single alignment to all three child controls.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;

namespace NoiseVibrationHarshness.Views.PowertrainEditor;

[SuppressMessage("ReSharper", "RedundantAssignment")]
public partial class TireEditorView : UserControl
{
    public TireEditorView()
    {
        InitializeComponent();
        // The forwarding is attached after InitializeComponent because the text box field is still
        // null before that call.
        tyreSelectionTextBox1.IsValidChanged += InvokeValidityChanged;        
    }

    public event EventHandler? IsValidChanged;

    /// <summary>
    /// Gets or sets the data source (view model) for this editor.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public TireEditorViewModel DataContext
    {
        private get => (TireEditorViewModel) tireWidthBindingSource.DataSource;
        // Assigning a source replaces the view model type set at design time, so the Tire and
        // DiameterText bindings on the children then read from this instance.
        set => tireWidthBindingSource.DataSource = value;
    }

    [Category( "Appearance"),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ContentAlignment TextAlign
    {
        get
        {
            return tireNameLabel.TextAlign;
        }
        set
        {
            tireNameLabel.TextAlign = value;
            // Only the horizontal part of the alignment reaches the children: for example,
            // BottomRight gives the diameter label TopRight and the text box Right.
            switch (value)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                {
                    label1.TextAlign = ContentAlignment.TopLeft;
                    tyreSelectionTextBox1.TextAlign = HorizontalAlignment.Left;
                }
                break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                {
                    label1.TextAlign = ContentAlignment.TopRight;
                    tyreSelectionTextBox1.TextAlign = HorizontalAlignment.Right;
                }
                break;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                {
                    label1.TextAlign = ContentAlignment.TopCenter;
                    tyreSelectionTextBox1.TextAlign = HorizontalAlignment.Center;
                }    
                break;
                    
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("Tire"), Bindable(true)]
    public bool IsRear
    {
        get;
        set
        {
            field = value;
            // The caption comes from resources and changes only when IsRear is assigned; until
            // then the label keeps its designer text.
            tireNameLabel.Text = value ? Properties.Resources.TiresRear : Properties.Resources.TiresFront;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]    
    [Category( "Appearance"), Bindable(true)]
    public bool ReadOnly
    {
        get => tyreSelectionTextBox1.ReadOnly;
        set => tyreSelectionTextBox1.ReadOnly = value;
    }
    
    /// <summary>
    /// Validity comes entirely from the selection box, and this control adds no checks of its own.
    /// </summary>
    public bool IsValid => tyreSelectionTextBox1.IsValid;

    private void InvokeValidityChanged(object sender, EventArgs e) => IsValidChanged?.Invoke(this, e);
}
