/*
 * Turns the host's argument array into settings that the rest of the program reads through
 * read-only properties. The constructor walks the arguments in order and hands each one to
 * HandleCommandLineOption, which may pass it on to HandleOptionData for ".name=value" pairs. When
 * the RestrictionOnUnitType feature is on, the first three positions can instead form an ATFX
 * conversion request: "atfx", then an input file, then an output location. The error handler's GUI
 * suppression is set from the conversion flag only after every argument has been seen.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Exceptions;
using MelnoZa.Common.Security;
using Velbebex.Common;

namespace MelnoZa.Common;

/// <summary>
/// Parses command-line arguments and provides access to parsed values.
/// </summary>
public class CommandLineParser
{
    /// <summary>
    /// Read once from the feature lookup; it stays false when there are no arguments, because the
    /// constructor returns before reading it.
    /// </summary>
    private readonly bool shouldThrowExceptionOnUnitType;

    /// <summary>
    /// Set only by the ".sound=" option; DebugLoggingMode turns it into a trace level.
    /// </summary>
    private bool useSound;

    private bool atfxConversionRequested;

    private string filenameForLoading;

    private string outputFilename;

    private string pluginName;

    private string notesFile;

    private bool throwUiException;

    private bool throwThreadException;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandLineParser"/> class.
    /// </summary>
    /// <param name="commandLineArguments">Command-line arguments as provided by the host.</param>
    public CommandLineParser(string[] commandLineArguments)
    {
        // The string properties start as empty strings, so callers get "" rather than null even
        // when the constructor returns early.
        filenameForLoading = string.Empty;
        outputFilename = string.Empty;
        pluginName = string.Empty;
        notesFile = string.Empty;

        // With no arguments the constructor stops here, so the GUI suppression flag below is left
        // unchanged.
        if (commandLineArguments == null || commandLineArguments.Length == 0)
        {
            return;
        }

        useSound = false;
        shouldThrowExceptionOnUnitType = FeaturesLookup.GetInstance().GetFeature<bool>("RestrictionOnUnitType", false);
        for (int index = 0; index < commandLineArguments.Length; index++)
        {
            string argument = commandLineArguments[index];
            // Arguments that are null, empty or shorter than 4 characters are skipped, but index
            // still advances, so positional ATFX checks count them. "atfx" itself is exactly 4
            // characters and passes.
            if (!string.IsNullOrEmpty(argument) && argument.Length >= 4)
            {
                Velbebex.Common.Tracer.WriteInfo("Input command line:" + argument);
                HandleCommandLineOption(argument, index);
            }
        }

        // This comes after the loop because an invalid input file at position 1 clears
        // AtfxConversionRequested again.
        ErrorMessageHandler.SuppressGraphicalUserInterface = AtfxConversionRequested;
    }

    /// <summary>
    /// Gets a value indicating whether atfx conversion requested.
    /// </summary>
    public bool AtfxConversionRequested
    {
        get
        {
            return atfxConversionRequested;
        }

        private set
        {
            atfxConversionRequested = value;
        }
    }

    /// <summary>
    /// Gets the filename for loading.
    /// </summary>
    public string FilenameForLoading
    {
        get
        {
            return filenameForLoading;
        }

        private set
        {
            filenameForLoading = value;
        }
    }

    /// <summary>
    /// Gets the output filename.
    /// </summary>
    public string OutputFilename
    {
        get
        {
            return outputFilename;
        }

        private set
        {
            outputFilename = value;
        }
    }

    /// <summary>
    /// Gets the name of the plugin.
    /// </summary>
    public string PluginName
    {
        get
        {
            return pluginName;
        }

        private set
        {
            pluginName = value;
        }
    }

    /// <summary>
    /// Gets the notes file.
    /// </summary>
    public string NotesFile
    {
        get
        {
            return notesFile;
        }

        private set
        {
            notesFile = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether to throw ui exception.
    /// </summary>
    public bool ThrowUiException
    {
        get
        {
            return throwUiException;
        }

        private set
        {
            throwUiException = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether to throw thread exception.
    /// </summary>
    public bool ThrowThreadException
    {
        get
        {
            return throwThreadException;
        }

        private set
        {
            throwThreadException = value;
        }
    }

    /// <summary>
    /// Gets the debug logging mode.
    /// </summary>
    public TraceLevel DebugLoggingMode
    {
        get
        {
            // For example, ".sound=true" gives Verbose; a missing or unparsable value gives Info.
            return useSound ? TraceLevel.Verbose : TraceLevel.Info;
        }
    }

    private void HandleCommandLineOption(string argument, int index)
    {
        // Positional ATFX arguments are consumed here and skip all later checks.
        if (shouldThrowExceptionOnUnitType && HandleOnlyIfByUnitType(argument, index))
        {
            return;
        }

        // An existing file path takes priority over option parsing; when several are given, the
        // last one wins.
        if (File.Exists(argument))
        {
            FilenameForLoading = argument;
            return;
        }

        // A slash argument that matches neither suffix falls through to the '=' parsing below.
        if (argument.StartsWith("/", StringComparison.OrdinalIgnoreCase))
        {
            if (argument.EndsWith("t", StringComparison.OrdinalIgnoreCase))
            {
                ThrowUiException = true;
                return;
            }

            if (argument.EndsWith("ti", StringComparison.OrdinalIgnoreCase))
            {
                ThrowThreadException = true;
                return;
            }
        }

        // Only exactly one '=' is accepted. For ".notes=a.txt" the identifier is ".notes" and the
        // data is "a.txt"; a pair without a leading '.' is ignored without logging.
        string[] pair = argument.Split('=');
        if (pair.Length == 2)
        {
            var identifier = pair[0];
            // The dot is stripped and the name upper-cased invariantly, so ".Nvh=x" reaches
            // HandleOptionData as "NVH".
            if (identifier.StartsWith('.'))
            {
                var data = pair[1];
                Velbebex.Common.Tracer.WriteInfo("Identifier:" + identifier + ". Data:" + data);
                HandleOptionData(identifier.Substring(1).ToUpper(CultureInfo.InvariantCulture), data);
            }
        }
        else
        {
            Velbebex.Common.Tracer.WriteInfo("Invalid Command line option " + argument);
        }
    }

    private bool HandleOnlyIfByUnitType(string option, int index = 0)
    {
        // Returns true when the argument was used as part of an ATFX request, so the caller does
        // not process it further.
        if (index == 0 && option.Equals("atfx", StringComparison.OrdinalIgnoreCase))
        {
            AtfxConversionRequested = true;
            return true;
        }

        if (AtfxConversionRequested)
        {
            if (index == 1)
            {
                if (File.Exists(option))
                {
                    FilenameForLoading = option;
                }
                else
                {
                    // A missing input file cancels the request, so an argument at position 2 is
                    // then handled as an ordinary option.
                    AtfxConversionRequested = false;
                }

                return true;
            }

            // Reached only if position 1 named an existing file, so FilenameForLoading is set
            // before the output name is built from it.
            if (index == 2)
            {
                OutputFilename = ValidatePathForOutputFile(option);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// <para>Validates the input to see if it represents a location where ATFX data can be written.</para>
    /// <para>In case the output is not valid it throws an exception</para>
    /// </summary>
    /// <param name="path">The path for the output file.</param>
    /// <returns>The path for the file to export the ATFX to.</returns>
    private string ValidatePathForOutputFile(string path)
    {
        ArgumentNullException.ThrowIfNull(path, nameof(path));

        string validPath = path;
        var isValidDirectory = Directory.Exists(path);
        var isNotAFile = !path.EndsWith(@".atfx", StringComparison.OrdinalIgnoreCase);

        // True when the path is an existing directory or does not end in ".atfx"; both cases are
        // treated as a folder to write into.
        var hasValidSuffix = isValidDirectory | isNotAFile;

        // A path without the ".atfx" ending that names an existing file is rejected with the
        // OutputFileIsNotValid exit code.
        if (isNotAFile)
        {
            if (File.Exists(path))
            {
                var key = "Error_InvalidOutputFile_Atfx";
                var message = Properties.Resources.Message_ATFXDestinationUnavailable;
                throw new ErrorMessageException(key, CommandLineExitCode.OutputFileIsNotValid, key, message);
            }
        }

        if (hasValidSuffix)
        {
            var name = Path.GetFileName(FilenameForLoading);
            // For input "C:\data\run1.psdata" and folder "C:\out" this yields "C:\out\run1.atfx".
            // A path ending in ".atfx" that is not a directory is returned unchanged.
            var craateAtfxName = Path.ChangeExtension(name, @".atfx") ?? @".atfx";
            validPath = Path.Combine(path, craateAtfxName);
        }

        return validPath;
    }

    private void HandleOptionData(string option, string data)
    {
        switch (option)
        {
            case "NOTES":
                NotesFile = data;
                break;
            case "NVH":
                PluginName = data;
                break;
            case "SOUND":
                // bool.Parse accepts "true" or "false" in any letter case; any other value is
                // logged and useSound keeps its previous value.
                try
                {
                    useSound = bool.Parse(data);
                }
                catch (Exception)
                {
                    Velbebex.Common.Tracer.WriteInfo("Invalid value for sound command line option: " + data);
                }

                break;

            default:
                Velbebex.Common.Tracer.WriteInfo("Invalid Command line option " + option);

                break;
        }
    }
}
