/*
 * Hosts the balancing plug-in: builds a Balancing menu and hands one shared GenericBalancingUI to
 * the host, running a configuration selection loop the first time the host reads Control. That
 * loop prefers an OEM menu read from an embedded XML resource, falls back to a plain selection,
 * and finally applies the chosen config and enables the train and calibrate items. ActiveScope
 * tracks the connected converter, pushes it into the analyser and raises ConverterChanged, while
 * Abort stops the controller, cancels any open selection and blocks further selection runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using Velbebex.Common;
using Velbebex.Devices;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Printing;
using PropshaftBalancing.Properties;

namespace PropshaftBalancing;

/// <summary>
///     Provides common customisable functionality for the propshaft balancing plug-in.
/// </summary>
public abstract class BaseBalancePlugIn : HellCatPlugIn, IConverterChanged, IPropshaftBalancingPlugin
{
    /// <summary>
    /// Guards the ConverterChanged delegate; it is also held while handlers run, so handlers
    /// execute under this lock.
    /// </summary>
    private readonly Lock mConverterChangeLock = new ();
    /// <summary>
    /// Single UI shared by the menus, Control and printing members; its Analyser can be null, so
    /// each use checks it first.
    /// </summary>
    private readonly GenericBalancingUI mGenericUi = new ();
    private readonly ToolStripItem mMenuCalibrate;
    private readonly ToolStripItem mMenuTrain;
    private IConverter? mActiveConverter;
    private IBalanceConfig? mBalanceConfig;
    /// <summary>
    /// Kept in a field while the selection loop runs so Abort can cancel it; cleared once selection
    /// completes normally.
    /// </summary>
    private BalanceSelectionStrategy? mBalanceSelectionStrategy;
    private Action<IConverter?>? mConverterChanged;
    private bool mDisposed;
    private readonly Lock mGenericUiLock = new ();
    /// <summary>
    /// Only Abort sets this; once true, OnPlugInMenuClicked and its loop return without applying
    /// anything.
    /// </summary>
    private bool mInitialised;
    /// <summary>
    /// Makes sure only the first read of Control starts the selection flow.
    /// </summary>
    private bool mMenuShown;

    /// <summary>
    /// Builds a Balancing menu whose children are the dynamic balancing entry, Train and Calibrate,
    /// in that order.
    /// </summary>
    protected BaseBalancePlugIn(IHellCatPlugInDescriptor descriptor, Property<IConverter> virtualScopeProperty)
        : base(descriptor, virtualScopeProperty)
    {
        mMenuTrain = new ToolStripMenuItem(Resources.TrainStart, null, BtnTrain);
        mMenuCalibrate = new ToolStripMenuItem(Resources.CalibrateStart, null, BtnCalibrate);
        Menu = new ToolStripMenuItem(Resources.PlugInMenuBalancing);

        if (Menu is ToolStripDropDownItem menu)
        {
            menu.DropDownItems.Add(Resources.DynamicBalancingMenu, null, OnPlugInMenuClicked);
            menu.DropDownItems.Add(mMenuTrain);
            menu.DropDownItems.Add(mMenuCalibrate);
        }
    }

    /// <summary>
    ///     Triggered when the converter selected is changed.
    /// </summary>
    public event Action<IConverter?> ConverterChanged
    {
        // After adding, every subscriber is invoked with the current converter, so a new
        // subscriber learns it at once and earlier subscribers are called again.
        add
        {
            lock (mConverterChangeLock)
                mConverterChanged += value;

            OnConverterChanged(mActiveConverter);
        }
        remove
        {
            lock (mConverterChangeLock)
                if (mConverterChanged != null)
                    mConverterChanged -= value;
        }
    }

    /// <summary>
    ///     Provides access to the main user control view for this plug-in.
    /// </summary>
    public override Control Control
    {
        get
        {
            // The lock keeps concurrent reads from both starting the selection flow.
            lock (mGenericUiLock)
            {
                // the host reads Control several times as it activates the plug-in: the menu shows on the first
                if (!mMenuShown)
                {
                    mMenuShown = true;
                    OnPlugInMenuClicked(this, EventArgs.Empty);
                }

                // Reapplies the converter on every read, restoring it after the analyser has been
                // reset.
                if (mActiveConverter != null && mGenericUi.Analyser != null)
                    mGenericUi.Analyser.Controller.Converter = mActiveConverter;

                return mGenericUi;
            }
        }
    }

    /// <summary>
    ///     Indicates that the active scope property is supported by this plugin.
    /// </summary>
    public override bool ActiveScopePropertySupported => true;

    /// <inheritdoc />
    public override bool PrintingSupported => mGenericUi.Analyser?.PrintingSupported == true;

    /// <inheritdoc />
    public override bool HasCapturedData => mGenericUi.Analyser?.HasPrintData == true;

    /// <inheritdoc />
    public override HellCatPrintDocument? PrintDocument
    {
        get
        {
            // Only a BalancingPrintResult produces a document; any other result, or no analyser,
            // gives null.
            if (mGenericUi.Analyser?.PrintResult is BalancingPrintResult printResult)
                return new BalancingPrintDocument(printResult);

            return null;
        }
    }

    /// <summary>
    ///     Sets the active scope.
    /// </summary>
    /// <remarks>
    ///     This is required by the Option Manager.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override IConverter? ActiveScope
    {
        set
        {
            // Detach from the old converter first so its later disconnect cannot clear the new
            // scope.
            if (mActiveConverter is not null)
                mActiveConverter.Disconnected -= ActiveScope_Disconnected!;

            // Subscribers are notified before the field changes, so during their handlers
            // mActiveConverter still holds the previous converter.
            OnConverterChanged(value);
            mActiveConverter = value;

            if (mActiveConverter is not null)
                mActiveConverter.Disconnected += ActiveScope_Disconnected!;

            // A null scope leaves the analyser's converter as it was.
            if (value is null)
                return;

            // This will be reset when the UI is reactivated.
            mGenericUi.Analyser?.Controller.Converter = value;
        }
    }

    /// <summary>
    ///     Gets the configuration that is used by default if no configuration has yet been selected.
    /// </summary>
    protected virtual IBalanceConfig DefaultBalanceConfiguration => StandardBalancingConfigurations.Default;

    /// <summary>
    /// Allows the plug-in to release resources or abort activities when the host closes or when
    /// the plugin instance is replaced.
    /// </summary>
    public override void Abort()
    {
        if (mGenericUi.Analyser is not null)
        {
            mGenericUi.Analyser.Controller?.StopController();
            mGenericUi.SetConfig(null);
        }

        // Cancels a selection loop that is still showing UI.
        mBalanceSelectionStrategy?.Cancel();

        mGenericUi?.Dispose();

        // Setting this makes any selection loop still running, or started later, return
        // immediately.
        mInitialised = true;

        base.Abort();
    }

    public override void StopCollectingAsConnectedProbesHaveChanged()
    {
    }

    /// <summary>
    ///     Fires the <see cref="ConverterChanged"/> event.
    /// </summary>
    protected virtual void OnConverterChanged(IConverter? obj)
    {
        lock (mConverterChangeLock)
        {
            if (mConverterChanged is null)
                return;

            mConverterChanged(obj);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Repeated calls do nothing beyond reaching the base.
        if (!mDisposed)
        {
            if (disposing)
            {
                mGenericUi?.Dispose();
                mMenuTrain?.Dispose();
                mMenuCalibrate?.Dispose();
            }

            mDisposed = true;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Returns null when the resource is absent or an ArgumentException is thrown; other
    /// deserialisation exceptions propagate to the caller.
    /// </summary>
    private static IEnumerable<BalancingCategory>? ReadFromStreamAsXml()
    {
        try
        {
            using var stream = AppResources.GetResourceStream("Stream/BalanceMenus.xml", true);
            if (stream is null)
                return null;

            using var xr = XmlReader.Create(stream);

            // The as-cast yields null if the root is not a list.
            return new XmlSerializer(typeof(List<BalancingCategory>)).Deserialize(xr) as List<BalancingCategory>;
        }
        catch (ArgumentException)
        {
            // No point in asserting on this, we just want to avoid a crash.
        }

        return null;
    }

    private void OnPlugInMenuClicked(object? sender, EventArgs e)
    {
        if (mInitialised)
            return;

        var balanceConfigCategory = ReadFromStreamAsXml();

        // The OEM menu is offered only when the XML parsed; it opens with the previously chosen
        // config.
        BalanceSelectionStrategy? selectionMenu = balanceConfigCategory is not null
            ? new OemBalanceSelection(balanceConfigCategory, mGenericUi, mBalanceConfig, this,
                AllowedIntelligentProbes)
            : null;

        // Without an OEM menu, a plain selection starts from the analyser's current config or the
        // default.
        mBalanceSelectionStrategy = selectionMenu ?? new BalanceSelection(mGenericUi.Analyser is null
            ? DefaultBalanceConfiguration
            : mGenericUi.Analyser.Config);

        var dialogResult = DialogResult.Yes;
        // Yes switches to a plain selection seeded with the current choice and loops; OK applies
        // the config and ends. Any other result from the plain selection returns to the OEM menu
        // if there is one, and otherwise clears the config. Example: OEM menu returns Yes, the
        // plain selection is shown, the user cancels, and the OEM menu appears again.
        while (dialogResult == DialogResult.Yes)
        {
            if (mInitialised)
                return;

            dialogResult = mBalanceSelectionStrategy.ShowUi(mGenericUi);

            if (dialogResult is DialogResult.Yes)
                mBalanceSelectionStrategy = new BalanceSelection(mBalanceSelectionStrategy.Config);
            else if (dialogResult is DialogResult.OK)
                mGenericUi.SetConfig(mBalanceSelectionStrategy.Config);
            else if (mBalanceSelectionStrategy is BalanceSelection && selectionMenu != null)
            {
                mBalanceSelectionStrategy = selectionMenu;
                dialogResult = DialogResult.Yes;
            }
            else
                mGenericUi.SetConfig(null);
        }

        // Remembered so the next OEM selection opens with this config.
        mBalanceConfig = mBalanceSelectionStrategy.Config;

        // Train needs an analyser and a strobe config.
        mMenuTrain.Enabled = mGenericUi.Analyser is not null && mBalanceSelectionStrategy.Config is IStrobeBalanceConfig;

        mMenuCalibrate.Enabled = mGenericUi.Analyser is not null;
        // Cleared so a later Abort does not cancel a finished selection.
        mBalanceSelectionStrategy = null;
    }

    /// <summary>
    /// Routes through the setter, which unsubscribes and notifies listeners with null.
    /// </summary>
    private void ActiveScope_Disconnected(object? sender, EventArgs e) => ActiveScope = null;

    /// <summary>
    /// Wraps the current strobe config in a CalibrateConfig, passing SetConfig so the wrapper can
    /// change config itself; does nothing when the config is not a strobe config or is already
    /// wrapped.
    /// </summary>
    private void BtnTrain(object? sender, EventArgs e)
    {
        if (mGenericUi.Analyser?.Config is not IStrobeBalanceConfig tyreBalanceConfig) 
            return;

        if (tyreBalanceConfig is not CalibrateConfig)
            mGenericUi.SetConfig(new CalibrateConfig(mGenericUi, tyreBalanceConfig, mGenericUi.SetConfig));
    }

    /// <summary>
    /// Unwraps a CalibrateConfig back to its strobe config; any other config is simply applied
    /// again.
    /// </summary>
    private void BtnCalibrate(object? sender, EventArgs e)
    {
        if (mGenericUi.Analyser is null)
            return;

        var config = mGenericUi.Analyser.Config as CalibrateConfig;

        var changeConfig = (config?.ToIStrobeBalanceConfig() as IBalanceConfig) ?? mGenericUi.Analyser.Config;

        mGenericUi.SetConfig(changeConfig);
    }
}
