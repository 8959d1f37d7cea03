using System.Reflection;
using System.Reflection.Emit;
using QuavoRix.EventTypes;
using Velbebex.Windows.Forms.RadioButtonHandling;
using Xunit;

namespace Velbebex.Windows.Tests;

public class RadioButtonGroupManagerTests
{
    private enum Speed { Slow, Medium, Fast }

    private static (Form Form, RadioButton[] Buttons, RadioButtonGroupManager<Speed> Manager) CreateGroup()
    {
        var form = new Form();
        var buttons = new[] { new RadioButton(), new RadioButton(), new RadioButton() };
        form.Controls.AddRange(buttons);
        var manager = new RadioButtonGroupManager<Speed>();
        manager.AddRadioButton(buttons[0], Speed.Slow);
        manager.AddRadioButton(buttons[1], Speed.Medium);
        manager.AddRadioButton(buttons[2], Speed.Fast);
        // The first button added starts checked, Slow.
        form.Show();
        return (form, buttons, manager);
    }

    [Fact]
    public void AClickChecksOneButtonAndReportsTheUsersChange()
    {
        var (form, buttons, manager) = CreateGroup();
        using var _ = form;
        ExtendedValueChangedEventArgs<RadioButtonAndValue<Speed?>>? changed = null;
        manager.CheckedRadioButtonChanged += (_, e) => changed = e;

        ClickAsWindowsDoes(buttons[2]);

        Assert.Equal(Speed.Fast, manager.CurrentValue);
        Assert.Equal([false, false, true], buttons.Select(b => b.Checked));
        Assert.Equal(ValueChangeSource.UserInteraction, changed!.ValueChangeSource);
        // The previous value is the button that started checked.
        Assert.Same(buttons[0], changed.PreviousValue.RadioButton);
        Assert.Equal(Speed.Fast, changed.NewValue.Value);
    }

    [Fact]
    public void AClickAfterAllButtonsWereUncheckedChecksTheButton()
    {
        var (form, buttons, manager) = CreateGroup();
        using var _ = form;

        // A null value unchecks every button.
        manager.CurrentValue = null;
        ClickAsWindowsDoes(buttons[1]);

        Assert.Equal(Speed.Medium, manager.CurrentValue);
        Assert.Equal([false, true, false], buttons.Select(b => b.Checked));
    }

    // With AutoCheck off (the manager turns it off) Windows raises Click and leaves Checked alone; Mono's
    // RadioButton.OnClick flips Checked first. The test raises Click the Windows way: Control.OnClick, called non-virtually.
    private static void ClickAsWindowsDoes(RadioButton radioButton)
    {
        var onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)!;
        // Invoking through reflection dispatches virtually and reaches Mono's override. An emitted
        // call binds to Control.OnClick itself, and skipVisibility lets the emitted method call
        // the protected member.
        var method = new DynamicMethod("Click", null, [typeof(Control)], typeof(Control), skipVisibility: true);
        var il = method.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldsfld, typeof(EventArgs).GetField(nameof(EventArgs.Empty))!);
        il.Emit(OpCodes.Call, onClick);
        il.Emit(OpCodes.Ret);
        method.Invoke(null, [radioButton]);
    }

    [Fact]
    public void ACancelledChangeKeepsTheCheckedButton()
    {
        var (form, buttons, manager) = CreateGroup();
        using var _ = form;
        ValueChangeSource? source = null;
        // Every change is cancelled.
        manager.CheckedRadioButtonChanging += (_, e) => { source = e.ValueChangeSource; e.CancelChange(); };

        manager.CurrentValue = Speed.Medium;

        // Setting CurrentValue counts as a programmatic change.
        Assert.Equal(ValueChangeSource.ProgrammaticChange, source);
        Assert.Equal(Speed.Slow, manager.CurrentValue);
        Assert.Equal([true, false, false], buttons.Select(b => b.Checked));
    }
}
