/*
 * Builds the channel-tag layout of an NVH setup from its hardware configuration and answers
 * questions about it: which channels count for vibration, which NVH box supplies a given channel
 * number, and how a channel is named and annotated in results. ChannelTagsInClass is the core. It
 * fills a sparse array of physical tags, placing them either by each box's explicit physical index
 * or one after another in box order. It adds virtual tags for tri-axial boxes, may place the
 * strobe tag, and then merges the virtual tags into the physical ones. The public queries rebuild
 * this layout on each call and nothing is cached. Box lookup feeds the naming, orientation and
 * notes methods, which branch on the sensor setup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.Oem;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness.Tach;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Settings;

public partial class NvhChannelsConfigurationBehaviour(
    NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhHardwareConfiguration hardwareConfiguration,
    IConverter converter,
    TachInputType rpmInputType,
  IFileLoadingBehaviour fileLoadingBehaviour,
  IOemFeatures oemFeatures,
  List<DisplayChannel> displayChannels,
  ReadOnlyProperty<IDeviceProbeStatus[]> channelProbeStatusesProperty
) : IChannelsConfigurationBehaviour
{
  /// <summary>
  /// Both formats are parsed once, when the type is initialised. The Yes format is used with two
  /// arguments (the display mode name, then the channel list); the No format is used with one (the
  /// channel name).
  /// </summary>
  private static readonly CompositeFormat ChannelEnabledAndOrientationNormalYesCompositeFormat =
    CompositeFormat.Parse(NoiseVibrationHarshness.Properties.Resources.ChannelEnabledAndOrientationYesCompositeFormat);

  private static readonly CompositeFormat ChannelEnabledAndOrientationNormalNoCompositeFormat =
    CompositeFormat.Parse(NoiseVibrationHarshness.Properties.Resources.ChannelEnabledAndOrientationNoCompositeFormat);

  private readonly ReadOnlyProperty<IDeviceProbeStatus[]> channelProbeStatusesProperty = channelProbeStatusesProperty;

  private readonly HardwareConfiguration.NvhHardwareConfiguration hardwareConfiguration = hardwareConfiguration;
  private readonly IFileLoadingBehaviour fileLoadingBehaviour = fileLoadingBehaviour;
  private readonly IOemFeatures oemFeatures = oemFeatures;
  private readonly List<DisplayChannel> displayChannels = displayChannels;

  /// <summary>
  /// Indexed directly by scope channel index in the three-axis naming branches, so only indexes 0
  /// to 2 resolve to a label.
  /// </summary>
  public static string[] ThreeAxisNoMathsResult { get; } =
  [
    NoiseVibrationHarshness.Properties.Resources.Enum_SensorOrientation_ThreeAxisNoMathResultForeAft,
    NoiseVibrationHarshness.Properties.Resources.Enum_SensorOrientation_ThreeAxisNoMathResultVertical,
    NoiseVibrationHarshness.Properties.Resources.Enum_SensorOrientation_ThreeAxisNoMathResultLateral
  ];

  /// <summary>
  /// For use when in tri-axial with no maths.
  /// <para>
  /// These are the three axes from fore-aft, vertical, lateral.
  /// </para>
  /// </summary>
  public static string[] TriAxialNoMathsResult { get; } =
  [
    NoiseVibrationHarshness.Properties.Resources.Enum_SensorOrientation_ThreeAxisNoMathResultForeAft,
    NoiseVibrationHarshness.Properties.Resources.Enum_SensorOrientation_ThreeAxisNoMathResultVertical,
    NoiseVibrationHarshness.Properties.Resources.Enum_SensorOrientation_ThreeAxisNoMathResultLateral
  ];

  private readonly TachInputType rpmInputType = rpmInputType;
  private IConverter converter = converter;

  public TachInputType TachInputType => rpmInputType;
  public IConverter Converter
  {
    get => converter;
    private set => converter = value;
  }

  /// <summary>
  /// A new behaviour object is created from the current converter and tach input type on every
  /// read.
  /// </summary>
  public IMaxChannelBehavior MaxChannelBehaviour => MaxChannelBehaviourFactory.CreateDevice(Converter, TachInputType);
  /// <summary>
  /// A new manager is built on every read, from the current converter, sensor setup and OEM
  /// features.
  /// </summary>
  public HardwareConfiguration.SensorInterfaceManager SensorInterfaceManager => new(Converter, hardwareConfiguration.SensorSetup, oemFeatures);

  /// <summary>
  /// Falls back to an empty array when no property was supplied, so callers can iterate without a
  /// null check.
  /// </summary>
  private IDeviceProbeStatus[] ChannelProbeStatuses() => channelProbeStatusesProperty is not null ? channelProbeStatusesProperty.Value : Array.Empty<IDeviceProbeStatus>();

  /// <summary>
  /// Tri-axial physical slots carry numbered tags here, so box lookup in the BNC+ mode and
  /// orientation lookup can find them. Virtual channels and the tach channel are included.
  /// </summary>
  public ChannelTags GetCompositeChannelsConfiguration() => ChannelTagsInClassForEnabledChannels(hasSxvChannels: true);

  /// <summary>
  /// Tri-axial physical slots hold the Available tag instead of a number, so only their virtual
  /// channels carry numbers.
  /// </summary>
  public ChannelTags GetChannelsConfigurationThatIsActive() => ChannelTagsInClassForEnabledChannels(hasSxvChannels: false);

  // We re-use this logic in a few places, so it's factored out into its own function here.
  public List<ChannelTagNumber> GetValidVibrationChannels(IChannelValidator channelValidator)
  {
    List<ChannelTagNumber> validVibrationChannelNumbers = [];
    // Uses the active layout with virtual channels. Tri-axial boxes therefore contribute only
    // their virtual numbers, and their physical slot is dropped by ChannelIsValid.
    foreach (ArrayIndexAndValue<ChannelTag> indexAndValue in this.ChannelTagsInClass(hasSxvChannels: false, hasVirtualChannels: true).SparseValues)
    {
      ScopeChannelIndex channelIndex = (ScopeChannelIndex)indexAndValue.Index;
      ChannelTag channelTag = indexAndValue.Value;

      // Virtual channels bypass both the placeholder check and the caller's validator, so every
      // virtual tag in the layout is returned.
      if (!ChannelIndexesNamesAndNumbers.IsVirtualChannel(channelIndex))
      {
        // Conditions to treat a physical channel as being valid for vibration purposes.
        if (
          !ChannelIsValid(channelTag) ||
          !channelValidator.IsValidChannel(channelTag)
        )
        {
          continue; // Skip it.
        }
      }

      validVibrationChannelNumbers.Add(channelTag.GetNumber());
    }

    return validVibrationChannelNumbers;
  }

  /// <summary>
  /// Uses the composite layout without virtual channels, so tri-axial physical channels are
  /// numbered and can pass the three filters below.
  /// </summary>
  public ChannelTag[] GetPhysicalChannelTags(IChannelValidator channelValidator)
  {
    List<ChannelTag> physicalChannels = [];
    foreach (ArrayIndexAndValue<ChannelTag> indexAndValue in this.ChannelTagsInClass(hasSxvChannels: true, hasVirtualChannels: false).SparseValues)
    {
      ChannelTag channelTag = indexAndValue.Value;

      // Conditions to treat a physical channel as being valid for vibration purposes.
      if (ChannelIsValid(channelTag))
      {
        if (channelValidator.IsValidChannel(channelTag))
        {
          if (channelTag.TagType.SupportsNumbers()) // Exclude rpm and available ones and anything else that doesn't support numbers.
          {
            physicalChannels.Add(channelTag);
          }
        }
      }
    }

    return physicalChannels.ToArray();
  }

  // This part of the display channel interface.
  public List<NvhChannelInformation> GetEnabledVibrationChannelInformation()
  {
    List<NvhChannelInformation> enabledVibrationChannelsInformation = [];
    // Only enabled display channels are reported. Each one's number must belong to some box, or
    // GetNvhInterfaceBoxIndex throws ArgumentException.
    foreach (DisplayChannel displayChannel in displayChannels.Where(c => c.ChannelEnabled))
    {
      // The box index is used directly to index NvhBoxConfigurations, so it is also the position
      // of the box in that list.
      int nvhBoxIndex = this.GetNvhInterfaceBoxIndex(displayChannel.ChannelNumber);
      NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxConfiguration nvhConfiguration =
        this.hardwareConfiguration.NvhBoxConfigurations[nvhBoxIndex];
      NvhChannelInformation nvhChannelInformation =
        new()
        {
          ChannelNumber = displayChannel.ChannelNumber,
          IsMicrophone = nvhConfiguration.Sensor.IsMicrophone,
          IsThreeAxis = nvhConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.ThreeAxis,
          IsTriAxial = nvhConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.TriAxial
        };
      enabledVibrationChannelsInformation.Add(nvhChannelInformation);
    }

    return enabledVibrationChannelsInformation;
  }

  // This part of the display channel interface.
  public List<NvhChannelInformation> GetEnabledAndDisabledVibrationChannels()
  {
    // Same mapping as the enabled-only variant, but applied to every display channel, with the
    // list pre-sized to the display channel count.
    List<NvhChannelInformation> enabledVibrationChannelsInformation = new(displayChannels.Count);
    foreach (DisplayChannel displayChannel in displayChannels)
    {
      int nvhBoxIndex = this.GetNvhInterfaceBoxIndex(displayChannel.ChannelNumber);
      NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxConfiguration nvhConfiguration =
        this.hardwareConfiguration.NvhBoxConfigurations[nvhBoxIndex];
      NvhChannelInformation nvhChannelInformation =
        new()
        {
          ChannelNumber = displayChannel.ChannelNumber,
          IsMicrophone = nvhConfiguration.Sensor.IsMicrophone,
          IsThreeAxis = nvhConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.ThreeAxis,
          IsTriAxial = nvhConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.TriAxial
        };
      enabledVibrationChannelsInformation.Add(nvhChannelInformation);
    }

    return enabledVibrationChannelsInformation;
  }

  /// <summary>
  /// Gets the index of the NVH box configuration that provides the given channel number.
  /// </summary>
  /// <param name="vibrationChannelNumber"></param>
  /// <exception cref="ArgumentException"></exception>
  public int GetNvhInterfaceBoxIndex(ChannelTagNumber vibrationChannelNumber)
  {
    // A BNC+ setup places channels by explicit physical index, so the sequential numbering below
    // does not apply to it.
    if (this.hardwareConfiguration.SensorSetup == HardwareConfiguration.SensorSetup.BncPlus)
    {
      return this.BncPlusSetupModeGetNvhInterfaceBoxIndex(vibrationChannelNumber);
    }

    // Walks the boxes in order and gives them consecutive physical numbers starting at 1. Example:
    // a single-axis box owns 1 and a three-axis box with three outputs owns 2, 3 and 4, so looking
    // up 3 returns box index 1.
    int startOfChannelSet = 0;
    ChannelTagNumber runningChannelNumber = (ChannelTagNumber)1; // Start here.
    ChannelTagNumber runningVirtualChannelStrobeRpmNumber =
      (ChannelTagNumber)(1 + (int)ChannelIndexesNamesAndNumbers.VirtualChannelsRootChannelNumber);

    foreach (NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxConfiguration nvhBoxConfiguration in this.hardwareConfiguration.NvhBoxConfigurations)
    {
      bool threeAxis = nvhBoxConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.ThreeAxis;
      bool triAxial = nvhBoxConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.TriAxial;

      // Modes other than three-axis and tri-axial always take exactly one number, whatever the
      // interface reports.
      int hardwareOutputCount = threeAxis || triAxial ?
        nvhBoxConfiguration.Interface.HardwareOutputCount :
        1; // Smallest count.

      IEnumerable<int> channelNumbers = Enumerable.Range((int)runningChannelNumber, hardwareOutputCount);

      // Tri-axial boxes also claim the next three virtual numbers above
      // VirtualChannelsRootChannelNumber. This counter advances separately, so virtual numbers
      // never shift the physical numbering.
      if (triAxial) // Only tri-axial makes the virtual channels.
      {
        IEnumerable<int> virtualCNumbers = Enumerable.Range((int)runningVirtualChannelStrobeRpmNumber, 3);
        channelNumbers = channelNumbers.Concat(virtualCNumbers);
        runningVirtualChannelStrobeRpmNumber += 3;
      }

      // Both the physical and the virtual number ranges of the current box are searched. The first
      // box that matches wins.
      if (channelNumbers.Contains((int)vibrationChannelNumber))
      {
        return startOfChannelSet;
      }

      startOfChannelSet++; // Increment the box number.
      runningChannelNumber += hardwareOutputCount; // Increment the channel number.
    }

    // Reached when no box's range holds the number, including when there are no boxes at all.
    throw new System.ArgumentException($"Can't find NVH interface channel tag in any of the NVH interface channel tag ranges: {vibrationChannelNumber}", "vibrationChannelNumber");
  }

  /// <summary>
  /// This is the version called when the sensor setup is set to sensor interface box plus sensor.
  /// </summary>
  /// <param name="vibrationChannelNumber"></param>
  /// <returns></returns>
  /// <exception cref="ArgumentException"></exception>
  public int BncPlusSetupModeGetNvhInterfaceBoxIndex(ChannelTagNumber vibrationChannelNumber)
  {
    // The composite layout is used so that tri-axial physical slots carry numbers that can be
    // compared against the requested one.
    ChannelTags s = this.GetCompositeChannelsConfiguration();

    for (int c = 0; c < this.hardwareConfiguration.NvhBoxConfigurations.Count; c++)
    {
      NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxConfiguration nvhBoxConfiguration = this.hardwareConfiguration.NvhBoxConfigurations.ElementAt(c);

      // Boxes without an explicit physical index cannot be located in this mode and are skipped.
      if (nvhBoxConfiguration.PhysicalChannelIndex != null)
      {
        ScopeChannelIndex firstChannelNumber = nvhBoxConfiguration.PhysicalChannelIndex.Value;

        // Handle single axis channel.
        if (s.IndexValid((int)firstChannelNumber))
        {
          ChannelTag firstChannel = s[(int)firstChannelNumber];

          if (firstChannel.TagType == ChannelTagType.PhysicalChannel)
          {
            if (firstChannel.Number == vibrationChannelNumber)
            {
              return c;
            }
          }
        }

        // Handle tri-axial virtual channels.
        if (nvhBoxConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.TriAxial)
        {
          // Virtual numbers are derived from the physical index rather than read from the layout,
          // so they match even on disabled axes.
          if (ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelTagNumbersForPhysicalChannel(firstChannelNumber).Contains(vibrationChannelNumber))
          {
            return c;
          }
        }
      }
    }

    throw new System.ArgumentException($"Can't find NVH interface channel tag in any of the BNC+ box NVH interface channel tag ranges: {vibrationChannelNumber}", "vibrationChannelNumber");
  }

  public string GetChannelDisplayNameForResults
  (
    ScopeChannelIndex channelIndex,
    DisplayMode currentDisplayMode,
    List<DisplayChannel> displayChannels,
    bool includeSensorOrientation = false
  )
  {
    string result;

    // When the layout holds no number at this index, the index plus one is used instead; for
    // example, index 2 falls back to number 3.
    ChannelTagNumber? existingChannelNumberAtChannelIndex =
      ChannelIndexesNamesAndNumbers.GetChannelTagNumber(channelIndex, this);

    // This list is built once and reused by the validity checks and the combined names in every
    // branch below.
    List<ChannelTagNumber> validVibrationChannelNumbers = this.GetValidVibrationChannels(AlwaysValidChannelValidator.Instance);

    ChannelTagNumber channelTagNumberToDisplag;
    if (existingChannelNumberAtChannelIndex != null)
    {
      channelTagNumberToDisplag = existingChannelNumberAtChannelIndex.Value;
    }
    else
    {
      channelTagNumberToDisplag = (ChannelTagNumber)(channelIndex + 1);
    }

    switch (this.hardwareConfiguration.SensorSetup)
    {
      case HardwareConfiguration.SensorSetup.SingleAxis:

        // Single throws unless there is exactly one display channel, which this setup requires. A
        // disabled channel gets an empty name.
        if (displayChannels.Single().ChannelEnabled)
        {
          result = GetChannelDisplayNameForResults(channelIndex, includeSensorOrientation);
        }
        else
        {
          result = string.Empty;
        }
        break;
      case HardwareConfiguration.SensorSetup.ThreeAxis:

        // In single-axis display a name is given only if the channel is both valid for vibration
        // and enabled; otherwise the name is empty.
        if (currentDisplayMode == DisplayMode.SingleAxis)
        {
          if (!validVibrationChannelNumbers.Contains(channelTagNumberToDisplag))
          {
            result = string.Empty;
            break;
          }

          if (!displayChannels.Where(c => c.ChannelEnabled).Select(c => c.ChannelNumber).Contains(channelTagNumberToDisplag))
          {
            result = string.Empty;
            break;
          }

          // The name is picked by position among the three axes, not by channel number.
          result = ThreeAxisNoMathsResult[(int)channelIndex];
        }
        else
        {
          // Combined modes list every enabled and valid display channel.
          result = CombineChannelDisplayNamesForResult(currentDisplayMode, displayChannels, validVibrationChannelNumbers, displayChannels.Count);
        }

        break;
      case HardwareConfiguration.SensorSetup.BncPlusTriaxial:
      case HardwareConfiguration.SensorSetup.BncPlusTriaxialPlusSingle:
      case HardwareConfiguration.SensorSetup.ThreeAxisPlusSingle:

        if (currentDisplayMode == DisplayMode.SingleAxis)
        {
          // The box is found from the number to display, so that number must belong to a box or
          // ArgumentException is thrown.
          NvhBoxMode nvhBoxMode =
            this.hardwareConfiguration.NvhBoxConfigurations[this.GetNvhInterfaceBoxIndex(channelTagNumberToDisplag)]
            .NvhBoxMode;

          switch (nvhBoxMode)
          {
            case NvhBoxMode.ThreeAxis:
            {
              result =
                ThreeAxisNoMathsResult[(int)channelIndex];
              break;
            }

            case NvhBoxMode.TriAxial:
            {
              // For a tri-axial box, the virtual index is mapped back to its physical channel. The
              // suffix index then selects both that channel's virtual name and the matching axis
              // label.
              ScopeChannelIndex physicalChannelIndex =
                ChannelIndexesNamesAndNumbers.GetAssociatedPhysicalChannelIndexForVirtualChannel(channelIndex);

              int virtualChannelTriAxSuffixIndex =
                ChannelIndexesNamesAndNumbers.GetVirtualChannelSuffixIndex(channelIndex);

              string physicalChannelName = ChannelIndexesNamesAndNumbers.ChannelNames(
                ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(physicalChannelIndex)
              )[virtualChannelTriAxSuffixIndex];

              result = Tags.ENUM_CHANNELPHYS + physicalChannelName +
                TriAxialNoMathsResult[virtualChannelTriAxSuffixIndex];

              break;
            }

            default:

              result = GetChannelDisplayNameForResults(channelIndex, includeSensorOrientation);
              break;
          }
        }
        else
        {
          if (
              this.hardwareConfiguration.NvhBoxConfigurations[this.GetNvhInterfaceBoxIndex(channelTagNumberToDisplag)].NvhBoxMode ==
              HardwareConfiguration.NvhBoxMode.ThreeAxis
          )
          {
            // CombineChannelDisplayNamesForResult walks channels by position, so subtracting one
            // drops the last display channel from the list. Example: four display channels
            // numbered 1 to 4 combine only the first three.
            int numToCombine =
              (displayChannels.Exists
                ((dc) => dc.ChannelNumber == (ChannelTagNumber)4)) ?
                displayChannels.Count - 1 : displayChannels.Count;
            result = CombineChannelDisplayNamesForResult(currentDisplayMode, displayChannels,
              validVibrationChannelNumbers, numToCombine);
          }
          else
          {
            result = GetChannelDisplayNameForResults(channelIndex, includeSensorOrientation);
          }
        }

        break;
      case HardwareConfiguration.SensorSetup.Multiple:
      {
        if (currentDisplayMode == DisplayMode.SingleAxis)
        {
          if (!validVibrationChannelNumbers.Contains(channelTagNumberToDisplag))
          {
            result = string.Empty;
            break;
          }

          // Single throws if no display channel, or more than one, has this number.
          if (!displayChannels.Single(c => c.ChannelNumber == channelTagNumberToDisplag).ChannelEnabled)
          {
            result = string.Empty;
            break;
          }

          result = GetChannelDisplayNameForResults(channelIndex, includeSensorOrientation);
        }
        else
        {
          string result2 = string.Empty;
          // In combined modes only enabled channels that are also valid for vibration are listed,
          // in display-channel order.
          List<DisplayChannel> displayChannelsThatAreEnabled =
            displayChannels.FindAll((dc) => dc.ChannelEnabled && validVibrationChannelNumbers.Contains(dc.ChannelNumber));

          for (int i = 0; i < displayChannelsThatAreEnabled.Count; i++)
          {
            // The index is taken as the channel number minus one; for example, channel 3 is named
            // from index 2.
            string channelInfo = GetChannelDisplayNameForResults((ScopeChannelIndex)(displayChannelsThatAreEnabled[i].ChannelNumber - 1), includeSensorOrientation);

            // Entries are separated by the comma separator, with none after the last one.
            if (i < displayChannelsThatAreEnabled.Count - 1)
            {
              result2 += channelInfo + Tags.COMMANWITHSPACE;
            }
            else
            {
              result2 += channelInfo;
            }
          }

          if (displayChannelsThatAreEnabled.Count == 1)
          {
            result = result2; // Omit the display mode name for a single channel.
          }
          else
          {
            // With no qualifying channels this still formats the mode name, with an empty channel
            // list.
            result = string.Format(CultureInfo.CurrentCulture, ChannelEnabledAndOrientationNormalYesCompositeFormat, UiDisplayMode.GetUiDisplayMode(currentDisplayMode).NameForDisplayInUi, result2);
          }
        }

        break;
      }
      case HardwareConfiguration.SensorSetup.BncPlusMicrophone:
        // A fixed label is used whatever the index or display mode.
        result = NoiseVibrationHarshness.Properties.Resources.Label_DisplayChannelNameForResultsMicrophoneBncPlus;

        break;
      case HardwareConfiguration.SensorSetup.TriaxialPlusBncPlusMicrophone:
        result = GetChannelDisplayNameForResults(channelIndex, includeSensorOrientation);

        break;
      case HardwareConfiguration.SensorSetup.BncPlus:
        result = GetChannelDisplayNameForResultsBncPlus(channelIndex, currentDisplayMode);
        break;
      default:
        // Any sensor setup not listed above is rejected rather than given a default name.
        throw new System.InvalidOperationException(NoiseVibrationHarshness.Properties.Resources.InvalidOperation_UnsupportedSensorSetup);
    }

    return result;
  }

  public string GetChannelDisplayNameForResults(ScopeChannelIndex channelIndex, bool includeSensorOrientation)
  {
    // The name comes from the index alone. The orientation suffix is added only on request.
    string? channelName = ChannelIndexesNamesAndNumbers.GetChannelName(channelIndex);
    string result =
      string.Format(
        CultureInfo.CurrentCulture,
        ChannelEnabledAndOrientationNormalNoCompositeFormat,
        channelName
      );

    if (includeSensorOrientation)
    {
      // The composite layout is used so that tri-axial physical channels have numbers that can be
      // mapped to a box.
      ChannelTag channelTag =
        this.GetCompositeChannelsConfiguration()[(int)channelIndex];
      ChannelTagNumber channelTagNumber = channelTag.GetNumber();
      string channelOrientation =
        this.GetSensorOrientation(channelTagNumber);

      // An unspecified orientation yields an empty string, and then no brackets are appended.
      if (StringTools.IsNotNullOrEmpty(channelOrientation))
      {
        result += Tags.LEFTBRACKET + channelOrientation + Tags.RIGHTBRACKET;
      }
    }

    return result;
  }

  // Tell the user about the orientation of the sensor connected to the NVH box that the given channel is from.
  public string GetSensorOrientation(ChannelTagNumber channelNumber)
  {
    // Throws ArgumentException if no box supplies this number.
    int oemBoxIndex = this.GetNvhInterfaceBoxIndex(channelNumber);
    SensorOrientation channelOrientation = this.hardwareConfiguration.NvhBoxConfigurations[oemBoxIndex].Sensor.SensorOrientation;

    if (channelOrientation != SensorOrientation.Unspecified)
    {
      return SensorOrientationItem.Create(channelOrientation).LocalizedText;
    }
    else
    {
      return string.Empty;
    }
  }

  public string GetNotes(ScopeChannelIndex channelIndex, DisplayMode displayMode)
  {
    switch (this.hardwareConfiguration.SensorSetup)
    {
      case HardwareConfiguration.SensorSetup.BncPlusMicrophone:
      case HardwareConfiguration.SensorSetup.TriaxialPlusBncPlusMicrophone:

        // Single throws unless exactly one box has a tri-axial sensor; that box's notes are
        // returned for every channel.
        return this.hardwareConfiguration.NvhBoxConfigurations.Single(c => c.Sensor.TriAxial).Sensor.Notes;
      case HardwareConfiguration.SensorSetup.BncPlus:

        // In combined modes, every box's notes are returned one per line. Trimming removes the
        // trailing newline and any blank notes at either end.
        if (displayMode != DisplayMode.SingleAxis)
        {
          string lines = string.Empty;
          foreach (NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxConfiguration nvhBoxConfiguration in this.hardwareConfiguration.NvhBoxConfigurations)
          {
            lines += nvhBoxConfiguration.Sensor.Notes + Environment.NewLine;
          }
          lines = lines.Trim();

          return lines;
        }
        else
        {
          // In single-axis mode only the box behind this channel is used. The index must hold a
          // numbered physical tag in the composite layout without virtual channels.
          ChannelTagNumber tachChannelTagNumber = this.ChannelTagsInClass(hasSxvChannels: true, hasVirtualChannels: false)[(int)channelIndex].GetNumber();
          int nvhBoxIndex = this.GetNvhInterfaceBoxIndex(tachChannelTagNumber);
          string lines = this.hardwareConfiguration.NvhBoxConfigurations[nvhBoxIndex].Sensor.Notes;
          return lines;
        }
      case HardwareConfiguration.SensorSetup.Multiple:
      {
        // Virtual indexes are resolved to their physical channel first, then matched against each
        // box's explicit physical index. With no match the result is empty.
        ScopeChannelIndex physicalChannel = ChannelIndexesNamesAndNumbers.ResolveToPhysicalChannelIndex(channelIndex);
        NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxConfiguration? nvhBoxConfiguration =
          this.hardwareConfiguration.NvhBoxConfigurations.FirstOrDefault(c => c.PhysicalChannelIndex == physicalChannel);

        return nvhBoxConfiguration is null ? string.Empty : nvhBoxConfiguration.Sensor.Notes;
      }
      default:
        // Get the channel tag number for the requested channel.
        ChannelTagNumber tachChannelTagNumber2 =
          this.ChannelTagsInClass(hasSxvChannels: true, hasVirtualChannels: false)[(int)channelIndex].GetNumber();

        // Find the nvh box with a numbered channel from this.
        int nvhBoxIndex2 = this.GetNvhInterfaceBoxIndex(tachChannelTagNumber2);

        // Pull from notes.
        string lines2 = this.hardwareConfiguration.NvhBoxConfigurations[nvhBoxIndex2].Sensor.Notes;

        return lines2;
    }
  }

  /// <summary>
  /// A virtual channel in a combined mode is named by the mode plus the combined axis names of its
  /// physical channel. Every other case gets the physical prefix plus the channel's own name.
  /// </summary>
  private static string GetChannelDisplayNameForResultsBncPlus(ScopeChannelIndex channelIndex, DisplayMode currentDisplayMode)
  {
    if (ChannelIndexesNamesAndNumbers.IsVirtualChannel(channelIndex))
    {
      if (currentDisplayMode != DisplayMode.SingleAxis)
      {
        string axesCompositeStringValue = ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelNamesForPhysicalChannelAsCombinedStringValue(ChannelIndexesNamesAndNumbers.GetAssociatedPhysicalChannelIndexForVirtualChannel(channelIndex));
        string channelModeString = UiDisplayMode.GetUiDisplayMode(currentDisplayMode).NameForDisplayInUi;
        return string.Format(CultureInfo.CurrentCulture,
            ChannelEnabledAndOrientationNormalYesCompositeFormat,
            channelModeString, axesCompositeStringValue);
      }
    }

    return Tags.ENUM_CHANNELPHYS + ChannelIndexesNamesAndNumbers.GetChannelName(channelIndex);
  }

  /// <summary>
  /// Walks the first N display channels by position, so N must not exceed the display channel
  /// count.
  /// </summary>
  private static string CombineChannelDisplayNamesForResult
  (
    DisplayMode currentDisplayMode,
    List<DisplayChannel> displayChannels,
    List<ChannelTagNumber> channels,
    int exclusiveNumberOfChannelsUpperBound // Exclusive, i.e. like the .Length property.
  )
  {
    string compositeString = string.Empty;
    for (int i = 0; i < exclusiveNumberOfChannelsUpperBound; i++)
    {
      DisplayChannel displayChannel = displayChannels[i];

      if (displayChannel.ChannelEnabled)
      {
        if (channels.Contains(displayChannel.ChannelNumber))
        {
          // Each channel becomes one character offset from JOIN_COMPOSITE_CHANNELS by its number
          // minus one. Channel 1 gives that character itself and channel 3 gives the one two code
          // points above it. The characters are joined with spaces and trimmed.
          compositeString += (char)(Tags.JOIN_COMPOSITE_CHANNELS + (int)displayChannel.ChannelNumber - 1) + " ";
        }
      }
    }

    compositeString = compositeString.Trim();
    return string.Format(CultureInfo.CurrentCulture, ChannelEnabledAndOrientationNormalYesCompositeFormat, UiDisplayMode.GetUiDisplayMode(currentDisplayMode).NameForDisplayInUi, compositeString);
  }

  /// <summary>
  /// Strobe and Available are placeholder tags, not sensor channels, so they never count as valid.
  /// </summary>
  private static bool ChannelIsValid(ChannelTag a)
  {
    return (a != ChannelTag.StrobeTag) && (a != ChannelTag.AvailableTag);
  }

  private ChannelTags ChannelTagsInClassForEnabledChannels(bool hasSxvChannels)
  {
    return this.ChannelTagsInClass(hasSxvChannels, true);
  }

  /// <summary>
  /// Physical tags go into a fixed-size array that is grown only by Add, or while
  /// PopulatePhysicalAndVirtual switches expansion on. Virtual tags go into an array that grows on
  /// indexed writes. The virtual array is built only when requested.
  /// </summary>
  private ChannelTags ChannelTagsInClass(bool hasSxvChannels, bool hasVirtualChannels, bool hasRpm = true)
  {
    SparseArray<ChannelTag> physicalChannels =
      new(ChannelTag.SparseEmptyValue, 0)
      {
        ExpandOnWrite = false
      };

    SparseArray<ChannelTag>? virtualChannels =
      !hasVirtualChannels ? null : new SparseArray<ChannelTag>(ChannelTag.SparseEmptyValue, 0) { ExpandOnWrite = true };

    // With no boxes, neither populate method runs, so even the tach channel is left out and the
    // layout is empty.
    if (this.hardwareConfiguration.NvhBoxConfigurations.Count > 0)
    {
      // If any box has an explicit physical index, tags are placed by index; boxes without one are
      // then ignored.
      if (this.hardwareConfiguration.NvhBoxConfigurations.Any(c => c.PhysicalChannelIndex.HasValue))
      {
        PopulatePhysicalAndVirtual(hasSxvChannels, hasRpm, physicalChannels, virtualChannels);
      }
      else
      {
        PopulateAsVirtualAndLeaveRestEmpty(hasSxvChannels, hasRpm, physicalChannels, virtualChannels);
      }
    }

    if (virtualChannels is not null)
    {
      // The virtual tags are laid over the physical ones, so one layout holds both kinds at their
      // own indexes.
      physicalChannels = physicalChannels.Merge(new[] { virtualChannels }); // Merge the channels.
    }

    return ChannelTags.FromSparseArray(physicalChannels);
  }

  private void PopulateAsVirtualAndLeaveRestEmpty
  (
    bool hasSxvChannels,
    bool hasRpm,
    SparseArray<ChannelTag> physicalChannels,
    SparseArray<ChannelTag>? virtualChannels
  )
  {
    int runningChannelNumber = 0;

    if (this.hardwareConfiguration.SensorSetup == HardwareConfiguration.SensorSetup.SingleAxis) // Special case.
    {
      // The single-axis setup always gets Available at index 0 and channel 1 at index 1, whatever
      // the boxes contain.
      physicalChannels.AddRange(new[] { ChannelTag.AvailableTag, ChannelTag.FromInt32(1) });
    }
    else
    {
      // the four box modes of the first design, the single-axis inputs since added, and the names callers give them
      if (GlobalTools.EnumValueCount<NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxMode>() != 35)
      {
        throw new InternalImplementationException(NoiseVibrationHarshness.Properties.Resources.InternalProgrammingError_ChangedNvhBoxModeDefinition);
      }

      foreach (NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxConfiguration nvhBoxConfiguration in this.hardwareConfiguration.NvhBoxConfigurations)
      {
        NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes.Interface nvhBoxInterface = nvhBoxConfiguration.Interface;

        bool threeAxis = nvhBoxConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.ThreeAxis;
        bool triAxial = nvhBoxConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.TriAxial;
        // Because tri-axial boxes are handled first, every mode other than three-axis takes the
        // one-channel branch.
        bool singleAxis = !threeAxis;

        if (triAxial)
        {
          {
            // The box's physical tag goes at the next free position, which is also where its
            // virtual indexes are derived from.
            ScopeChannelIndex pi = (ScopeChannelIndex)physicalChannels.Count;
            // Without numbered tri-axial channels the slot still gets Available and the number is
            // still consumed, so later boxes keep the same positions and numbers in both layouts.
            physicalChannels.Add(hasSxvChannels ? ChannelTag.FromInt32(runningChannelNumber + 1) : ChannelTag.AvailableTag);
            runningChannelNumber++;

            // Add the virtual channels of the tri-axial box.

            if (virtualChannels is not null)
            {
              ScopeChannelIndex[] v =
                ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(pi);

              foreach (ScopeChannelIndex vi in v)
              {
                virtualChannels[(int)vi] = ChannelIndexesNamesAndNumbers.GetVirtualChannelTag(vi);
              }
            }
          }
        }
        else
        {
          var enabledStates = nvhBoxInterface.XyzAxesEnabledStates;

          if (singleAxis)
          {
            // A single-axis box uses only the middle axis flag to decide whether its one channel
            // is enabled.
            if (enabledStates[1])
            {
              physicalChannels.Add(ChannelTag.FromInt32(runningChannelNumber + 1));
            }
            else
            {
              physicalChannels.Add(ChannelTag.AvailableTag);
            }

            runningChannelNumber++;
          }
          else
          {
            // Each axis takes a slot and a number even when disabled. Example: flags true, false,
            // true with the count at 0 give tags 1, Available, 3.
            for (int a = 0, len = enabledStates.Length; a < len; a++)
            {
              if (enabledStates[a])
              {
                physicalChannels.Add(ChannelTag.FromInt32(runningChannelNumber + 1));
              }
              else
              {
                physicalChannels.Add(ChannelTag.AvailableTag);
              }

              runningChannelNumber++;
            }
          }
        }
      }
    }

    if (hasRpm)
    {
      PopulateSquareWaveTachChannel(physicalChannels);
    }
  }

  private void PopulatePhysicalAndVirtual
  (
    bool hasSxvChannels,
    bool hasRpm,
    SparseArray<ChannelTag> physicalChannels,
    SparseArray<ChannelTag>? virtualChannels
  )
  {
    // Expansion is switched on so that writes at arbitrary physical indexes grow the array. The
    // original setting is restored afterwards.
    bool originalExpandStatus = physicalChannels.ExpandOnWrite; // Save for restoration.
    // Holds the highest index written so far; -1 means nothing has been written yet.
    ScopeChannelIndex puppo = (ScopeChannelIndex)(-1);
    int runningChannelNumber = 0;
    physicalChannels.ExpandOnWrite = true;

    foreach (NoiseVibrationHarshness.Settings.HardwareConfiguration.NvhBoxConfiguration nvhBoxConfiguration in this.hardwareConfiguration.NvhBoxConfigurations)
    {
      if (nvhBoxConfiguration.PhysicalChannelIndex != null)
      {
        ScopeChannelIndex nvhFirstBoxChannelIndex = nvhBoxConfiguration.PhysicalChannelIndex.Value;

        NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes.Interface nvhBoxInterface = nvhBoxConfiguration.Interface;

        bool threeAxis = nvhBoxConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.ThreeAxis;
        bool triAxial = nvhBoxConfiguration.NvhBoxMode == HardwareConfiguration.NvhBoxMode.TriAxial;
        bool singleAxis = !threeAxis;

        if (triAxial)
        {
          {
            // The number is consumed even when the physical tag is not written, so numbering
            // matches between the composite and the active layouts.
            if (hasSxvChannels)
            {
              physicalChannels[(int)nvhFirstBoxChannelIndex] =
                ChannelTag.FromInt32(runningChannelNumber + 1);

              puppo = (ScopeChannelIndex)System.Math.Max((int)puppo, (int)nvhFirstBoxChannelIndex);
            }

            runningChannelNumber++;

            // Add the virtual channels of the enabled axes.

            if (virtualChannels is not null)
            {
              var enabledStates = nvhBoxInterface.XyzAxesEnabledStates;
              int axis = 0;
              ScopeChannelIndex[] virtualIndexes =
                ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(nvhFirstBoxChannelIndex);

              foreach (ScopeChannelIndex virtual_index in virtualIndexes)
              {
                // Virtual tags are written only for enabled axes. The axis counter pairs each
                // virtual index with its X, Y or Z flag in order.
                if (enabledStates[axis])
                {
                  virtualChannels[(int)virtual_index] = ChannelIndexesNamesAndNumbers.GetVirtualChannelTag(virtual_index);
                }

                axis++;
              }
            }
          }
        }
        else
        {
          var enabledStates = nvhBoxInterface.XyzAxesEnabledStates;

          if (singleAxis)
          {
            // A disabled single-axis box writes nothing, but its number is still consumed below.
            if (enabledStates[1])
            {
              physicalChannels[(int)nvhFirstBoxChannelIndex] =
                ChannelTag.FromInt32(runningChannelNumber + 1);
              puppo = (ScopeChannelIndex)System.Math.Max((int)puppo, (int)nvhFirstBoxChannelIndex);
            }
            // Else just have it empty as will be caught in the next stage when filling in the blanks.

            runningChannelNumber++;
          }
        }
      }
    }

    // Fill in any blank space with the available channel.
    for (ScopeChannelIndex i = 0; i < puppo; i++)
    {
      // Gaps below the highest written index become Available. Example: tags written at 0 and 3
      // turn indexes 1 and 2 into Available.
      if (physicalChannels[(int)i] == physicalChannels.DefaultValue)
      {
        physicalChannels[(int)i] = ChannelTag.AvailableTag;
      }
    }

    // Restored before the tach channel is placed, which adds its padding through Add instead of
    // indexed writes.
    physicalChannels.ExpandOnWrite = originalExpandStatus; // Put it back.

    if (hasRpm)
    {
      PopulateSquareWaveTachChannel(physicalChannels);
    }
  }

  private void PopulateSquareWaveTachChannel(SparseArray<ChannelTag> physicalChannelsToPopulate)
  {
    // A negative index means there is no square-wave tach channel, and the layout is left
    // unchanged.
    ScopeChannelIndex squareWaveTachChannelIndex = this.GetSquareWaveTachChannelIndex();

    if (squareWaveTachChannelIndex >= 0)
    {
      // The array is padded with Available until the tach index exists. Example: with a count of 2
      // and index 4, tags are added at 2, 3 and 4.
      int upperBoundExclusive = (int)squareWaveTachChannelIndex + 1;

      // Give blank channels active tags before putting the strobe tag.
      while (physicalChannelsToPopulate.Count < upperBoundExclusive)
      {
        physicalChannelsToPopulate.Add(ChannelTag.AvailableTag);
      }

      // The strobe tag is placed only for strobe input, with a converter present and the index in
      // its range. Otherwise the padded slot stays Available.
      if (this.TachInputType == TachInputType.Strobe)
      {
        if (this.Converter is not null)
        {
          if (this.Converter.ChannelIndexInRange((int)squareWaveTachChannelIndex))
          {
            physicalChannelsToPopulate[(int)squareWaveTachChannelIndex] = ChannelTag.StrobeTag;
          }
        }
      }
    }
  }
}
