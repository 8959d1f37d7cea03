using System.Reflection;
using Velbebex.Windows.Forms;
using Xunit;

namespace Velbebex.Windows.Tests;

// The cancelable controls ask before a change made by the user and keep the old value when it is cancelled.
public class CancelableControlTests
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CheckBoxAsksBeforeAUserChange(bool cancel)
    {
        using var checkBox = new CancelableCheckBox();
        CheckBoxCheckedCancelEventArgs? asked = null;
        var checkedChanged = 0;
        checkBox.UserCheckStateChangeConfirmation += (_, e) => { asked = e; e.Cancel = cancel; };
        checkBox.CheckedChanged += (_, _) => checkedChanged++;

        checkBox.CheckState = CheckState.Checked; // the path a click takes

        Assert.NotNull(asked);
        Assert.Equal(CheckState.Unchecked, asked!.ChangingFromValue);
        Assert.Equal(CheckState.Checked, asked.ChangingToValue);
        // A cancelled change leaves the box unchecked and raises no CheckedChanged.
        Assert.Equal(!cancel, checkBox.Checked);
        Assert.Equal(cancel ? 0 : 1, checkedChanged);
    }

    [Fact]
    public void CheckBoxSetByCodeDoesNotAsk()
    {
        using var checkBox = new CancelableCheckBox();
        var asked = false;
        var checkedChanged = 0;
        // This handler cancels every time, so if it were asked, the change would be lost.
        checkBox.UserCheckStateChangeConfirmation += (_, e) => { asked = true; e.Cancel = true; };
        checkBox.CheckedChanged += (_, _) => checkedChanged++;

        checkBox.SetChecked(true);

        Assert.False(asked);
        Assert.True(checkBox.Checked);
        Assert.Equal(1, checkedChanged);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NumericUpDownAsksBeforeAUserChange(bool cancel)
    {
        using var upDown = new CancelableNumericUpDown { Maximum = 10 };
        NumericUpDownChangedCancelableEventArgs? asked = null;
        var byUser = 0;
        upDown.UserValueChangeConfirmation += (_, e) => { asked = e; e.Cancel = cancel; };
        upDown.ValueChangedByUser += (_, _) => byUser++;

        // The up arrow steps the value from 0 to 1.
        upDown.UpButton();

        Assert.NotNull(asked);
        Assert.Equal(0m, asked!.ChangingFromValue);
        Assert.Equal(1m, asked.ChangingToValue);
        Assert.Equal(cancel ? 0m : 1m, upDown.Value);
        Assert.Equal(cancel ? 0 : 1, byUser);
    }

    [Fact]
    public void NumericUpDownSetByCodeDoesNotAsk()
    {
        using var upDown = new CancelableNumericUpDown { Maximum = 10 };
        var asked = false;
        var byCode = 0;
        upDown.UserValueChangeConfirmation += (_, e) => { asked = true; e.Cancel = true; };
        upDown.ValueChangedProgramatically += (_, _) => byCode++;

        upDown.SetValue(5);

        Assert.False(asked);
        Assert.Equal(5m, upDown.Value);
        Assert.Equal(1, byCode);
    }
}

// The combo box asks when the user picks an item from its drop-down list.
public class CancelableComboBoxTests
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ComboBoxAsksBeforeAUserPick(bool cancel)
    {
        // With DropDownList the index changes only through a pick.
        using var comboBox = new CancelableComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        comboBox.Items.AddRange(["first", "second", "third"]);
        comboBox.SelectedIndex = 0;
        ComboBoxChangedCancelableEventArgs? asked = null;
        var indexChanged = 0;
        comboBox.UserIndexChangeConfirmation += (_, e) => { asked = e; e.Cancel = cancel; };
        comboBox.SelectedIndexChanged += (_, _) => indexChanged++;

        PickAsWindowsDoes(comboBox, 2);

        Assert.NotNull(asked);
        Assert.Equal(0, asked!.ChangingFromIndex);
        Assert.Equal(2, asked.ChangingToIndex);
        Assert.Equal(cancel ? 0 : 2, comboBox.SelectedIndex);
        Assert.Equal(cancel ? 0 : 1, indexChanged);
    }

    // On a pick Windows moves the list's selection, then sends CBN_SELENDOK (SelectionChangeCommitted) and then
    // CBN_SELCHANGE (SelectedIndexChanged). Mono raises the two the other way round (the next test); this one moves
    // Mono's selection (ComboBox.selected_index) and raises the two in the Windows order.
    private static void PickAsWindowsDoes(ComboBox comboBox, int index)
    {
        const BindingFlags nonPublic = BindingFlags.NonPublic | BindingFlags.Instance;
        // These are Mono's private members. If they are renamed, the '!' makes the lookup throw
        // instead of silently doing nothing.
        typeof(ComboBox).GetField("selected_index", nonPublic)!.SetValue(comboBox, index);
        typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", nonPublic)!.Invoke(comboBox, [EventArgs.Empty]);
        typeof(ComboBox).GetMethod("OnSelectedIndexChanged", nonPublic)!.Invoke(comboBox, [EventArgs.Empty]);
    }

    // A click in Mono's open list: SelectedIndexChanged, then SelectionChangeCommitted, then the list closes. The
    // control asks (a prompt closes the list), then takes the pick, its owner's handler running, or puts it back.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ComboBoxAsksBeforeAPickClickedInMonosOpenList(bool cancel)
    {
        using var form = new Form();
        var comboBox = new CancelableComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        form.Controls.Add(comboBox);
        comboBox.Items.AddRange(["first", "second", "third"]);
        comboBox.SelectedIndex = 0;
        form.Show();
        ComboBoxChangedCancelableEventArgs? asked = null;
        int committed = 0, indexChanged = 0;
        comboBox.UserIndexChangeConfirmation += (_, e) =>
        {
            asked = e;
            // Closing the list inside the handler is what a modal prompt does.
            comboBox.DroppedDown = false; // as a prompt does
            e.Cancel = cancel;
        };
        comboBox.SelectionChangeCommitted += (_, _) => committed++;
        comboBox.SelectedIndexChanged += (_, _) => indexChanged++;

        comboBox.DroppedDown = true;
        const BindingFlags nonPublic = BindingFlags.NonPublic | BindingFlags.Instance;
        var list = typeof(ComboBox).GetField("listbox_ctrl", nonPublic)!.GetValue(comboBox);
        list.GetType().GetMethod("OnMouseUp", nonPublic)!
            .Invoke(list, [new MouseEventArgs(MouseButtons.Left, 1, 5, comboBox.ItemHeight * 2 + 5, 0)]); // on 'third'

        Assert.NotNull(asked);
        Assert.Equal(0, asked!.ChangingFromIndex);
        Assert.Equal(2, asked.ChangingToIndex);
        Assert.False(comboBox.DroppedDown);
        Assert.Equal(cancel ? 0 : 2, comboBox.SelectedIndex);
        // A cancelled pick raises neither event.
        Assert.Equal(cancel ? 0 : 1, committed);
        Assert.Equal(cancel ? 0 : 1, indexChanged);
    }
}
