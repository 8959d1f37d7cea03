/*
 * Shows the vibrations of a VibrationController as a tree and lets the user switch them on and off
 * and manage custom vibrations. Check state is not the TreeView's own check box: each node shows
 * one of three images drawn from a CheckBox, and Check and IsChecked read and write those image
 * indices. UpdateTreeView rebuilds every node whenever SetController is called or the controller
 * or its powertrain reports a change. Clicking a node's image toggles it, which writes
 * Vibration.Enabled and then calls the controller's OnChanged. Add, Edit and Remove open
 * CustomVibrationForm or remove custom vibrations. Two delegate lists notify subscribers when the
 * "display unknown" box changes and when the result of HasDisabledVibration changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using System.Collections.Immutable;
using System.ComponentModel;

/// <summary>
/// Control to add (and remove) vibrations to a chart
/// </summary>
internal sealed class VibrationTreePanel : UserControl
{
    /// <summary>
    /// Parsed once when the type is initialised; the single form takes the selected vibration's
    /// Tag, and the multiple form also takes the newline-joined Tags of its dependents.
    /// </summary>
    private static readonly CompositeFormat _removeReferenceVibrationUsedSingleFormat = CompositeFormat.Parse(Resources.AddVibrationControl_RemoveButton_Click_Remove_Single);
    private static readonly CompositeFormat _removeReferenceVibrationUsedMultipleFormat = CompositeFormat.Parse(Resources.AddVibrationControl_RemoveButton_Click_Remove_Multiple);

    /// <summary>
    /// Nothing is shown until SetController supplies this; while it is null the tree stays empty
    /// and the buttons do nothing.
    /// </summary>
    private VibrationController? _vibrationController;
    /// <summary>
    /// Last value of HasDisabledVibration reported through RaiseCheckedChanged; starts false, so
    /// the first rebuild only raises when the result is true.
    /// </summary>
    private bool _checkedTreeNodesCostly;
    /// <summary>
    /// Set by clicking a node label, cleared by UpdateButtonStates; it is the target of Edit and
    /// Remove.
    /// </summary>
    private CustomVibration? _selectedCustomVibration;
    private Action? _checkedTreeNodesChanged;
    private Action<bool>? _checkedTreeNodesCostlyChanged;
    private IContainer? _components;
    private TreeView _vibrationTreeView;
    private GroupBox _groupBox1;
    private TableLayoutPanel _tableLayoutPanel2;
    private CheckBox _displayUnknwonVibrations;
    private TableLayoutPanel _tableLayoutPanel3;
    private Button _removeButton;
    private Button _addButton;
    private Button _editButton;

    /// <summary>
    /// Public constructor
    /// </summary>
    public VibrationTreePanel()
    {
        // Localized texts are applied after the designer code so they replace its hard-coded
        // English defaults.
        InitializeComponent();
        ApplyResourceTexts();
        _checkedTreeNodesCostly = false;
    }

    /// <summary>
    /// Subscribes to the changed event
    /// </summary>
    /// <param name="action"></param>
    public void AddChangedHandler(Action? action)
    {
        // Lock-free update: the combined list is stored only if the field still holds the snapshot
        // it was built from; otherwise the loop retries with the newly seen value. Combining with
        // null leaves the list unchanged.
        var expected = _checkedTreeNodesChanged;
        while (true)
        {
            var observed = expected;
            var combined = (Action?)Delegate.Combine(observed, action);
            expected = Interlocked.CompareExchange(ref _checkedTreeNodesChanged, combined, observed);
            if (ReferenceEquals(observed, expected))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the changed event
    /// </summary>
    /// <param name="action"></param>
    public void RemoveChangedHandler(Action? action)
    {
        var expected = _checkedTreeNodesChanged;
        while (true)
        {
            var observed = expected;
            // Delegate.Remove drops the last matching occurrence and returns the list unchanged if
            // the action was never added.
            var remaining = (Action?)Delegate.Remove(observed, action);
            expected = Interlocked.CompareExchange(ref _checkedTreeNodesChanged, remaining, observed);
            if (ReferenceEquals(observed, expected))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Subscribes to the event raised when the costliness of the checked vibrations changes
    /// </summary>
    public void AddCheckedChangedHandler(Action<bool>? action)
    {
        // Same compare-and-swap retry as AddChangedHandler, for the costliness list.
        var expected = _checkedTreeNodesCostlyChanged;
        while (true)
        {
            var observed = expected;
            var combined = (Action<bool>?)Delegate.Combine(observed, action);
            expected = Interlocked.CompareExchange(ref _checkedTreeNodesCostlyChanged, combined, observed);
            if (ReferenceEquals(observed, expected))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the event raised when the costliness of the checked vibrations changes
    /// </summary>
    public void RemoveCheckedChangedHandler(Action<bool>? action)
    {
        var expected = _checkedTreeNodesCostlyChanged;
        while (true)
        {
            var observed = expected;
            var remaining = (Action<bool>?)Delegate.Remove(observed, action);
            expected = Interlocked.CompareExchange(ref _checkedTreeNodesCostlyChanged, remaining, observed);
            if (ReferenceEquals(observed, expected))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Gets if the display unknown vibrations check box is checked
    /// </summary>
    /// <returns>true if the display unknown vibrations check box is checked</returns>
    public bool IsShowUnknownChecked()
    {
        return _displayUnknwonVibrations.Checked;
    }

    /// <summary>
    /// Checks/Unchecks the display unknown vibrations check box
    /// </summary>
    /// <param name="check">true to check the display unknown vibrations check box</param>
    public void SetShowUnknownChecked(bool check)
    {
        _displayUnknwonVibrations.Checked = check;
        // When the value actually changes, the CheckedChanged handler wired in InitializeComponent
        // raises the event as well, so subscribers are called twice; when it does not change, only
        // this call raises it.
        RaiseChanged();
    }

    /// <summary>
    /// Determines if any of the vibrations in the tree are enabled
    /// </summary>
    /// <returns>true if any of the vibrations in the tree are enabled</returns>
    public bool HasDisabledVibration()
    {
        // Returns true at the first leaf or single root node whose vibration is Enabled. Group
        // parents have no Tag, so only their children count. Example: a group with children
        // disabled and enabled gives true at the second child.
        foreach (TreeNode rootNode in _vibrationTreeView.Nodes)
        {
            foreach (TreeNode childNode in rootNode.Nodes)
            {
                var vibration = GetVibration(childNode);
                if (vibration == null)
                {
                    continue;
                }

                if (vibration.Enabled)
                {
                    return true;
                }
            }

            {
                // For a root without a vibration, continue moves on to the next root; the braces
                // only let vibration be declared again.
                var vibration = GetVibration(rootNode);
                if (vibration == null)
                {
                    continue;
                }

                if (vibration.Enabled)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A <see cref="Preferences"/> singleton
    /// </summary>
    private static Preferences Preferences => Preferences.Instance;

    /// <summary>The preference that holds "YES" once the user ticked "don't show this again" on the remove warning.</summary>
    private const string DontShowRemoveWarningKey = "DontShowRemoveCustomVibrationWarning";

    /// <summary>
    /// Gets/Sets whether the warning before removing a custom vibration is shown
    /// </summary>
    private static bool ShowRemoveWarning
    {
        get
        {
            // A missing preference becomes empty and so shows the warning; the value is trimmed
            // and compared ignoring case, so " yes " also hides it.
            var value = Preferences.GetValue(DontShowRemoveWarningKey, null) ?? string.Empty;
            return !value.Trim().Equals("YES", StringComparison.OrdinalIgnoreCase);
        }
        // the stored value answers "don't show this again?"; it was written the other way round than it is read
        set => Preferences[DontShowRemoveWarningKey] = value ? "NO" : "YES";
    }

    /// <summary>
    /// Clears <see cref="_selectedCustomVibration"/>, disabling related buttons
    /// </summary>
    public void UpdateButtonStates()
    {
        _selectedCustomVibration = null;
        // Remove and Edit act on the selection, so they are disabled together with clearing it.
        _removeButton.Enabled = _editButton.Enabled = false;
    }

    /// <summary>
    /// Updates the Vibration List with addition/removal of vibrations
    /// </summary>
    /// <param name="source"></param>
    public void SetController(VibrationController source)
    {
        // Handlers are detached from the previous controller first, so a controller set again is
        // not subscribed twice.
        if (_vibrationController != null)
        {
            _vibrationController.Changed -= VibrationControllerChangeEventHandler;
            _vibrationController.Powertrain.PowertrainChanged -= PowertrainChanged;
        }

        _vibrationController = source;
        // A null source is accepted and leaves the tree empty after the rebuild below.
        if (_vibrationController != null)
        {
            _vibrationController.Changed += VibrationControllerChangeEventHandler;
            _vibrationController.Powertrain.PowertrainChanged += PowertrainChanged;
        }

        UpdateTreeView();
    }

    /// <inheritdoc/>
    protected override void OnEnabledChanged(EventArgs e)
    {
        // The check box images depend on Enabled, so they are redrawn greyed or normal before the
        // base handler runs.
        UpdateImageListStates();
        base.OnEnabledChanged(e);
    }

    /// <summary>
    /// Raise the changed event
    /// </summary>
    protected void RaiseChanged()
    {
        // Copying to a local keeps a concurrent RemoveChangedHandler from emptying the field
        // between the null test and the call.
        var checkedVibrationsChanged = _checkedTreeNodesChanged;
        if (checkedVibrationsChanged is null)
        {
            return;
        }
        checkedVibrationsChanged();
    }

    /// <summary>
    /// Raise the event for changed costliness of the checked vibrations
    /// </summary>
    protected void RaiseCheckedChanged(bool costly)
    {
        var checkedVibrationsCostly = _checkedTreeNodesCostlyChanged;
        if (checkedVibrationsCostly is null)
        {
            return;
        }
        checkedVibrationsCostly(costly);
    }

    private static bool IsChecked(TreeNode node)
    {
        // Both Checked (1) and Indeterminate (2) count as checked; a new node's default index of
        // -1 counts as unchecked.
        return node.SelectedImageIndex > 0;
    }

    private static void Check(TreeNode node, CheckState state)
    {
        // Both indices are set so the box looks the same whether or not the node is selected; the
        // numbers match the order in which UpdateImageListStates adds images.
        node.ImageIndex = node.SelectedImageIndex = state switch
        {
            CheckState.Unchecked => 0,
            CheckState.Checked => 1,
            CheckState.Indeterminate => 2,
            _ => throw new ArgumentOutOfRangeException(nameof(state))
        };
    }

    private static Vibration? GetVibration(TreeNode node)
    {
        // Null for group parent nodes, whose Tag is never set.
        return node.Tag as Vibration;
    }

    /// <summary>
    /// Applies the localized texts to the controls
    /// </summary>
    private void ApplyResourceTexts()
    {
        _addButton.Text = Resources.AddVibrationControl_Add;
        _groupBox1.Text = Resources.AddVibrationControl_Title;
        _removeButton.Text = Resources.AddVibrationControl_Remove;
        _displayUnknwonVibrations.Text = Resources.AddVibrationControl_DisplayUnknownVibrations;
        _editButton.Text = Resources.AddVibrationControl_Edit;
    }

    /// <summary>
    /// Any controller change throws away every node and rebuilds the tree.
    /// </summary>
    private void VibrationControllerChangeEventHandler(object? sender, EventArgs e)
    {
        UpdateTreeView();
    }

    private void PowertrainChanged(object? sender, EventArgs e)
    {
        UpdateTreeView();
    }

    /// <summary>
    /// Synchronizes the check states of the nodes with the enabled state of their vibrations
    /// </summary>
    private void SynchronizeCheckStates()
    {
        foreach (TreeNode rootNode in _vibrationTreeView.Nodes)
        {
            if (rootNode.Tag != null)
            {
                // A node standing alone at the root is toggled only when its image disagrees with
                // Enabled; since SetTreeNodeCheckState toggles, one call makes them agree.
                if (IsChecked(rootNode) != ((Vibration)rootNode.Tag).Enabled)
                {
                    SetTreeNodeCheckState(rootNode);
                }

                continue;
            }

            // Group parents are not synchronized directly; they take their state from
            // MaintainParents when a child toggles.
            foreach (TreeNode childNode in rootNode.Nodes)
            {
                if (childNode.Tag is Vibration vibration && IsChecked(childNode) != vibration.Enabled)
                {
                    SetTreeNodeCheckState(childNode);
                }
            }

            rootNode.ExpandAll();
        }

        _vibrationTreeView.ExpandAll();
    }

    private void UpdateTreeView()
    {
        // Clearing first means all nodes are new, so every image index starts at -1 and reads as
        // unchecked until SynchronizeCheckStates runs.
        _vibrationTreeView.Nodes.Clear();

        var types = new Dictionary<Type, List<TreeNode>>();
        // Vibrations are visited in the controller's order; that order decides which vibration
        // names each group and the order of its children.
        var vibrations = _vibrationController?.AllVibrations() ?? Array.Empty<Vibration>();
        foreach (var vibration in vibrations)
        {
            // The first pass skips custom vibrations, which the second loop adds at the root after
            // all groups.
            if (vibration is CustomPulleyVibration or CustomVibration || !vibration.CanCalculate)
            {
                // hide vibrations we cannot calculate
                continue;
            }

            var type = vibration.GetType();
            if (!types.ContainsKey(type))
            {
                types.Add(vibration.GetType(), []);
            }

            // Nodes are first collected per concrete type; whether they become a group is decided
            // only once all are known.
            var node = new TreeNode(vibration.DisplayName) { Tag = vibration };
            types[vibration.GetType()].Add(node);
        }

        foreach (var keyValuePair in types)
        {
            // Two or more vibrations of one type are put under a new parent named after the first
            // one, which has no Tag.
            if (keyValuePair.Value.Count > 1)
            {
                var vibration = (Vibration?)keyValuePair.Value[0].Tag;
                if (vibration == null)
                {
                    continue;
                }

                var parentNode = _vibrationTreeView.Nodes.Add(vibration.DisplayName);
                parentNode.Nodes.AddRange([.. keyValuePair.Value]);

                foreach (TreeNode childNode in parentNode.Nodes)
                {
                    // Inside a group the children show only their order with one decimal, for
                    // example an order of 2 shows as "2.0: ".
                    childNode.Text = $"{GetVibration(childNode)?.Order:f1}: ";
                }

                continue;
            }

            // A type with one vibration keeps its node at the root with its DisplayName.
            if (keyValuePair.Value.Count == 1)
            {
                _vibrationTreeView.Nodes.Add(keyValuePair.Value[0]);
            }
        }

        foreach (var customVibration in vibrations)
        {
            if (customVibration is not (CustomPulleyVibration or CustomVibration))
            {
                continue;
            }

            // Custom vibrations follow the same rule as the others: those that cannot be
            // calculated are hidden.
            if (!customVibration.CanCalculate)
            {
                // hide vibrations we cannot calculate
                continue;
            }

            var node = new TreeNode(customVibration.DisplayName) { Tag = customVibration };
            _vibrationTreeView.Nodes.Add(node);
        }

        // The tree-wide default of 0 is the unchecked image, used by every node whose own index is
        // still unset.
        _vibrationTreeView.ImageIndex = _vibrationTreeView.SelectedImageIndex = 0;
        UpdateImageListStates();
        // The image list must exist before SynchronizeCheckStates sets indices into it.
        SynchronizeCheckStates();

        // Subscribers hear about costliness only when it differs from the last reported value, for
        // example false then true.
        var costly = HasDisabledVibration();
        if (_checkedTreeNodesCostly != costly)
        {
            RaiseCheckedChanged(costly);
        }

        _checkedTreeNodesCostly = costly;
    }

    private void UpdateImageListStates()
    {
        // A fresh image list is built on every call, after a rebuild and after Enabled changes.
        _vibrationTreeView.ImageList = new ImageList();
        using var checkBox = new CheckBox();
        checkBox.ThreeState = true;
        var size = _vibrationTreeView.ImageList.ImageSize;
        checkBox.Size = size;
        checkBox.Enabled = Enabled;
        checkBox.BackColor = _vibrationTreeView.BackColor;
        // Enum order gives Unchecked, Checked, Indeterminate, matching indices 0, 1 and 2 in
        // Check.
        foreach (var state in Enum.GetValues<CheckState>())
        {
            // The width is used for both sides, giving a square bitmap of the image list's size.
            var bmp = new Bitmap(checkBox.Width, checkBox.Width);
            checkBox.CheckState = state;
            // The drawn rectangle is one pixel smaller than the bitmap on each side.
            checkBox.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width - 1, bmp.Height - 1));
            _vibrationTreeView.ImageList.Images.Add(bmp);
        }
    }

    /// <summary>
    /// Handle events from the tree view
    /// </summary>
    private void VibrationsTreeView_AfterCheck(object? source, TreeViewEventArgs args)
    {
        // The handler is detached while the node is toggled so no nested AfterCheck call runs
        // inside it.
        _vibrationTreeView.AfterCheck -= VibrationsTreeView_AfterCheck;
        var node = args.Node;
        SetTreeNodeCheckState(node);
        _vibrationTreeView.AfterCheck += VibrationsTreeView_AfterCheck;
    }

    private void SetTreeNodeCheckState(TreeNode? node)
    {
        if (node == null)
        {
            return;
        }

        var isChecked = IsChecked(node);
        // Toggles the node: Checked and Indeterminate both become Unchecked, Unchecked becomes
        // Checked. Example: a parent showing Indeterminate because one of three children is on
        // becomes Unchecked, and the loop below turns that child off.
        var state = isChecked ? CheckState.Unchecked : CheckState.Checked;
        Check(node, state);

        var raise = false;

        // The controller's ChangedEventEnabled flag is turned off while Enabled values are written
        // and turned back on in finally, even if a write throws.
        if (_vibrationController is not null)
        {
            _vibrationController.ChangedEventEnabled = false;
        }

        try
        {
            var vibration = GetVibration(node);
            if (vibration is not null)
            {
                // A node with a vibration copies its new state to Enabled and then recomputes
                // every group parent.
                var value = IsChecked(node);
                if (!raise)
                {
                    raise = vibration.Enabled != value;
                }
                vibration.Enabled = value;
                MaintainParents();
            }
            else
            {
                // A group parent has no vibration; each child that differs from the parent's new
                // state is set to match and its vibration updated.
                var selected = IsChecked(node);
                foreach (TreeNode child in node.Nodes)
                {
                    if (selected != IsChecked(child))
                    {
                        state = selected ? CheckState.Checked : CheckState.Unchecked;
                        Check(child, state);

                        var value = IsChecked(child);
                        vibration = GetVibration(child);
                        if (!raise)
                        {
                            raise = vibration != null && value != vibration.Enabled;
                        }

                        if (vibration is not null)
                        {
                            vibration.Enabled = value;
                        }
                    }
                }

                // Checking a group expands it, unchecking collapses it.
                if (selected)
                {
                    node.Expand();
                }
                else
                {
                    node.Collapse();
                }
            }
        }
        finally
        {
            if (_vibrationController is not null)
            {
                _vibrationController.ChangedEventEnabled = true;
            }
        }

        // ReSharper disable once InvertIf
        if (raise)
        {
            // OnChanged is called once after the batch, and only when at least one Enabled value
            // actually changed.
            _vibrationController?.OnChanged();
        }
    }

    /// <summary>
    /// Sets the check state of each parent node from the check states of its children
    /// </summary>
    private void MaintainParents()
    {
        foreach (TreeNode rootNode in _vibrationTreeView.Nodes)
        {
            if (rootNode.Nodes.Count > 0)
            {
                var checkedCount = 0;
                foreach (TreeNode childNode in rootNode.Nodes)
                {
                    if (IsChecked(childNode))
                    {
                        checkedCount++;
                    }
                }

                // Example: two of three children checked gives Indeterminate, none gives
                // Unchecked, all three gives Checked.
                var noneChecked = checkedCount == 0;
                var allChecked = checkedCount == rootNode.Nodes.Count;
                if (noneChecked)
                {
                    Check(rootNode, CheckState.Unchecked);
                }
                else if (allChecked)
                {
                    Check(rootNode, CheckState.Checked);
                }
                else
                {
                    Check(rootNode, CheckState.Indeterminate);
                }
            }
        }
    }

    /// <summary>
    /// Event handler for key up in <see cref="_vibrationTreeView"/>
    /// </summary>
    private void VibrationsTreeView_KeyDown(object? sender, KeyEventArgs e)
    {
        // This handler is wired to KeyUp, so releasing Space toggles the selected node.
        if (e.KeyCode == Keys.Space)
        {
            if (_vibrationTreeView.SelectedNode != null)
            {
                SetTreeNodeCheckState(_vibrationTreeView.SelectedNode);
            }
        }
    }

    /// <summary>
    /// Event handler for single click of <see cref="_vibrationTreeView"/>
    /// </summary>
    private void VibrationsTreeView_NodeMouseClick(object? sender, TreeNodeMouseClickEventArgs e)
    {
        // Only left clicks do anything; clicking the image toggles the node, clicking the text
        // selects it.
        var hitTest = _vibrationTreeView.HitTest(e.X, e.Y);
        if (e.Button == MouseButtons.Left)
        {
            if (hitTest.Location == TreeViewHitTestLocations.Image)
            {
                SetTreeNodeCheckState(e.Node);
                // A toggle also clears the custom vibration selection and disables Remove and
                // Edit.
                UpdateButtonStates();
                return;
            }

            if (hitTest.Location == TreeViewHitTestLocations.Label)
            {
                // Remove and Edit become enabled only when the clicked node's Tag is a
                // CustomVibration.
                _removeButton.Enabled = _editButton.Enabled = CreateSelectedCustomVibration(e.Node);
            }
        }
    }

    /// <summary>
    /// Selects the custom vibration of the node
    /// </summary>
    private bool CreateSelectedCustomVibration(TreeNode? node)
    {
        if (node == null)
        {
            return false;
        }

        _selectedCustomVibration = node.Tag as CustomVibration;
        return _selectedCustomVibration != null;
    }

    /// <summary>
    /// Event handler for paint of this control
    /// </summary>
    private void VibrationsControl_Paint(object? sender, PaintEventArgs e)
    {
        // Every repaint of the panel clears the selection and disables Remove and Edit.
        UpdateButtonStates();
    }

    /// <summary>
    /// Gets all the custom vibrations related to the base vibration
    /// </summary>
    private List<CustomVibration> CustomVibrationRelatedTo(CustomVibration? customVibration)
    {
        var finished = false;
        var customVibrations = new List<CustomVibration>();

        if (customVibration == null)
        {
            return customVibrations;
        }

        // Collects, through BaseVibration links, the custom vibrations built on the given one,
        // directly or through others. Example: if C2 is based on C1 and C3 on C2, asking for C1
        // gives C2 then C3. The Where filter is deferred and runs again on each Any, Count and
        // foreach.
        var others = _vibrationController?.AllVibrations().Where(vib => vib is CustomVibration other && other != customVibration).Cast<CustomVibration>() ?? Array.Empty<CustomVibration>();
        if (!others.Any())
        {
            return customVibrations;
        }

        // max is the largest IndexPosition among the others and is used to end the search.
        var max = others.Select(other => other.IndexPosition).Max();
        // Each pass of the foreach adds at most one match and then starts over, so a vibration
        // found late can make an earlier one match on the next pass.
        while (!finished && customVibrations.Count != others.Count())
        {
            foreach (var other in others)
            {
                // A candidate matches when its base is a CustomVibration that is either the given
                // one or already collected, and it is not yet in the list.
                if (other.BaseVibration is CustomVibration baseVibration
                    && !customVibrations.Any(related => related.Equals(other))
                    && (customVibration.Equals(baseVibration) || customVibrations.Any(related => related.Equals(baseVibration))))
                {
                    customVibrations.Add(other);
                    break;
                }

                // finished follows the candidate just checked, and becomes true when that
                // candidate holds the largest IndexPosition.
                finished = other.IndexPosition == max;
            }
        }

        return customVibrations;
    }

    /// <summary>
    /// Event handler for clicking <see cref="_removeButton"/>
    /// </summary>
    private void RemoveButton_Click(object? sender, EventArgs e)
    {
        if (_selectedCustomVibration == null)
        {
            return;
        }

        // An empty list means nothing depends on the selected vibration, so the lighter,
        // suppressible warning is used.
        var customVibs = CustomVibrationRelatedTo(_selectedCustomVibration);

        DialogResult result;
        if (customVibs.Count == 0)
        {
            if (ShowRemoveWarning)
            {
                result = DialogUtilities.ShowMessageBoxWithDoNotShowThisAgainOption(string.Format(CultureInfo.CurrentCulture, _removeReferenceVibrationUsedSingleFormat, _selectedCustomVibration.Tag), MessageBoxButtons.OKCancel, defaultButtonIndex: MessageBoxDefaultButton.Button1, checkBoxText: Resources.AddVibrationControl_DontShowThisMessageAgain, checkBoxInitiallyChecked: false, out var @checked, MessageBoxIcon.Question, "Vibration", FormStartPosition.CenterScreen);
                // Ticking "don't show this again" makes ShowRemoveWarning false, and later
                // removals without dependents go ahead without asking.
                ShowRemoveWarning = @checked == false;
            }
            else
            {
                result = DialogResult.OK;
            }
        }
        else
        {
            // With dependents the user chooses: Yes keeps them, No removes them too, Cancel
            // removes nothing.
            result = MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, _removeReferenceVibrationUsedMultipleFormat, _selectedCustomVibration.Tag, string.Join("\r\n", customVibs.Select(cvib => cvib.Tag))), Resources.AddVibrationControl_RemoveButton_Click_Remove_All, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        // The OK/Cancel dialog never returns Yes, so a removal without dependents always takes the
        // second branch unless cancelled.
        List<CustomVibration> vibs = [_selectedCustomVibration];
        if (_vibrationController != null)
        {
            if (result == DialogResult.Yes)
            {
                // Only dependents based directly on the selected vibration are reset to default
                // before it is removed; ones based on those are left as they are.
                _vibrationController.ResetCustomVibrationsToDefault(customVibs.Where(DeleteVibration));
                _vibrationController.RemoveCustomVibrations(vibs);
            }
            else if (result != DialogResult.Cancel)
            {
                if (customVibs.Count > 0)
                {
                    // For No, the selected vibration and all its dependents are removed in one
                    // call.
                    vibs = [.. vibs, .. customVibs];
                }
                _vibrationController.RemoveCustomVibrations(vibs);
            }

            // OnChanged runs even after Cancel, so the tree is rebuilt in every case.
            _vibrationController.OnChanged();
        }

        UpdateButtonStates();

        // Filter for the Yes branch: true only for a vibration whose direct base equals the
        // selection.
        bool DeleteVibration(CustomVibration vibration)
        {
            if (vibration.BaseVibration != null)
            {
                return vibration.BaseVibration.Equals(_selectedCustomVibration);
            }

            return false;
        }
    }

    /// <summary>
    /// Edits the selected custom vibration
    /// </summary>
    private void EditButton_Click(object? sender, EventArgs e)
    {
        // With nothing selected this passes null, which opens the form as for Add.
        CreateVibration(_selectedCustomVibration);
    }

    /// <summary>
    /// Event handler for clicking <see cref="_addButton"/>
    /// </summary>
    private void AddButton_Click(object? sender, EventArgs e)
    {
        CreateVibration(null);
    }

    private void CreateVibration(CustomVibration? customVibration = null)
    {
        if (_vibrationController != null)
        {
            // The form gets the controller, the vibration to edit (or null for a new one) and that
            // vibration's dependents.
            using (var form = new CustomVibrationForm(_vibrationController, customVibration, CustomVibrationRelatedTo(customVibration)))
            {
                // Right and Bottom are converted with PointToScreen to place the form relative to
                // this control.
                form.Location = PointToScreen(new Point(Right - form.Width, Bottom - form.Height));
                form.ShowDialog();
            }

            // OnChanged runs whatever the dialog result, then the selection is cleared.
            _vibrationController.OnChanged();
            UpdateButtonStates();
        }
    }

    /// <summary>
    /// Event handler for double click of <see cref="_vibrationTreeView"/>, edits the selected custom vibration
    /// </summary>
    private void VibrationsTreeView_DoubleClick(object? sender, EventArgs e)
    {
        // A double-click acts like the Edit button, so with no selection it opens an empty form as
        // for Add.
        EditButton_Click(null, EventArgs.Empty);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Components registered in _components are released only on explicit disposal, not
            // from a finalizer.
            _components?.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        _vibrationTreeView = new System.Windows.Forms.TreeView();
        _groupBox1 = new System.Windows.Forms.GroupBox();
        _tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
        _displayUnknwonVibrations = new System.Windows.Forms.CheckBox();
        _tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
        _removeButton = new System.Windows.Forms.Button();
        _addButton = new System.Windows.Forms.Button();
        _editButton = new System.Windows.Forms.Button();
        _groupBox1.SuspendLayout();
        _tableLayoutPanel2.SuspendLayout();
        _tableLayoutPanel3.SuspendLayout();
        SuspendLayout();
        // 
        // vibrationTreeView
        // 
        _vibrationTreeView.Dock = DockStyle.Fill;
        _vibrationTreeView.Location = new Point(4, 4);
        _vibrationTreeView.Margin = new Padding(4, 4, 4, 4);
        _vibrationTreeView.Name = "vibrationTreeView";
        _vibrationTreeView.Size = new Size(332, 421);
        _vibrationTreeView.TabIndex = 92;
        _vibrationTreeView.AfterCheck += VibrationsTreeView_AfterCheck;
        _vibrationTreeView.NodeMouseClick += VibrationsTreeView_NodeMouseClick;
        _vibrationTreeView.DoubleClick += VibrationsTreeView_DoubleClick;
        _vibrationTreeView.KeyUp += VibrationsTreeView_KeyDown;
        // 
        // groupBox1
        // 
        _groupBox1.Controls.Add(_tableLayoutPanel2);
        _groupBox1.Dock = DockStyle.Fill;
        _groupBox1.Location = new Point(0, 0);
        _groupBox1.Margin = new Padding(4, 4, 4, 4);
        _groupBox1.Name = "groupBox1";
        _groupBox1.Padding = new Padding(4, 4, 4, 4);
        _groupBox1.Size = new Size(422, 423);
        _groupBox1.TabIndex = 41;
        _groupBox1.TabStop = false;
        // 
        // tableLayoutPanel2
        // 
        _tableLayoutPanel2.ColumnCount = 2;
        _tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
        _tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
        _tableLayoutPanel2.Controls.Add(_vibrationTreeView, 0, 0);
        _tableLayoutPanel2.Controls.Add(_displayUnknwonVibrations, 0, 1);
        _tableLayoutPanel2.Controls.Add(_tableLayoutPanel3, 1, 0);
        _tableLayoutPanel2.Dock = DockStyle.Fill;
        _tableLayoutPanel2.Location = new Point(4, 20);
        _tableLayoutPanel2.Margin = new Padding(4, 4, 4, 4);
        _tableLayoutPanel2.Name = "tableLayoutPanel2";
        _tableLayoutPanel2.RowCount = 2;
        _tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
        _tableLayoutPanel2.RowStyles.Add(new RowStyle());
        _tableLayoutPanel2.Size = new Size(424, 425);
        _tableLayoutPanel2.TabIndex = 41;
        // 
        // displayUnknwonVibrations
        // 
        _displayUnknwonVibrations.AutoSize = true;
        _displayUnknwonVibrations.Location = new Point(4, 57);
        _displayUnknwonVibrations.Margin = new Padding(4, 4, 4, 4);
        _displayUnknwonVibrations.Name = "displayUnknwonVibrations";
        _displayUnknwonVibrations.Size = new Size(426, 27);
        _displayUnknwonVibrations.TabIndex = 41;
        _displayUnknwonVibrations.Text = "Display unknown vibrations";
        _displayUnknwonVibrations.UseVisualStyleBackColor = true;
        _displayUnknwonVibrations.CheckedChanged += (sender, args) => RaiseChanged();
        // 
        // tableLayoutPanel3
        // 
        _tableLayoutPanel3.AutoSize = true;
        _tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _tableLayoutPanel3.ColumnCount = 1;
        _tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
        _tableLayoutPanel3.Controls.Add(_removeButton, 0, 1);
        _tableLayoutPanel3.Controls.Add(_addButton, 0, 0);
        _tableLayoutPanel3.Controls.Add(_editButton, 0, 2);
        _tableLayoutPanel3.Location = new Point(427, 4);
        _tableLayoutPanel3.Margin = new Padding(4, 4, 4, 4);
        _tableLayoutPanel3.Name = "tableLayoutPanel3";
        _tableLayoutPanel3.RowCount = 3;
        _tableLayoutPanel3.RowStyles.Add(new RowStyle());
        _tableLayoutPanel3.RowStyles.Add(new RowStyle());
        _tableLayoutPanel3.RowStyles.Add(new RowStyle());
        _tableLayoutPanel3.Size = new Size(297, 297);
        _tableLayoutPanel3.TabIndex = 22;
        // 
        // removeButton
        // 
        _removeButton.Enabled = false;
        _removeButton.ImeMode = ImeMode.NoControl;
        _removeButton.Location = new Point(4, 197);
        _removeButton.Margin = new Padding(4, 4, 4, 4);
        _removeButton.Name = "removeButton";
        _removeButton.Size = new Size(17, 153);
        _removeButton.TabIndex = 5;
        _removeButton.Text = "Remove custom vibration";
        _removeButton.UseVisualStyleBackColor = false;
        _removeButton.Click += RemoveButton_Click;
        // 
        // addButton
        // 
        _addButton.ImeMode = ImeMode.NoControl;
        _addButton.Location = new Point(4, 4);
        _addButton.Margin = new Padding(4, 4, 4, 4);
        _addButton.Name = "addButton";
        _addButton.Size = new Size(17, 153);
        _addButton.TabIndex = 1;
        _addButton.Text = "Add";
        _addButton.UseVisualStyleBackColor = false;
        _addButton.Click += AddButton_Click;
        // 
        // editButton
        // 
        _editButton.Enabled = false;
        _editButton.Location = new Point(4, 243);
        _editButton.Margin = new Padding(4, 4, 4, 4);
        _editButton.Name = "editButton";
        _editButton.Size = new Size(17, 153);
        _editButton.TabIndex = 0;
        _editButton.Text = "Edit";
        _editButton.UseVisualStyleBackColor = false;
        _editButton.Click += EditButton_Click;
        // 
        // VibrationTreePanel
        // 
        AutoScaleDimensions = new SizeF(11F, 9F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_groupBox1);
        Margin = new Padding(4, 4, 4, 4);
        Name = "AddVibrationControl";
        Size = new Size(422, 423);
        Paint += VibrationsControl_Paint;
        _groupBox1.ResumeLayout(false);
        _tableLayoutPanel2.ResumeLayout(false);
        _tableLayoutPanel2.PerformLayout();
        _tableLayoutPanel3.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
