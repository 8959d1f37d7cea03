using System;
using System.Linq;

namespace Velbebex.Automotive.Vin;

/// <summary>
/// Both checks run once, in the constructor, and the results never change afterwards.
/// </summary>
public class VinValidator
{
    /// <summary>
    /// Uppercase only: lowercase o, i and q are not flagged.
    /// </summary>
    private const string DisallowedCharacters = "OIQ";

    private readonly string vin;
    private bool containsDisallowedCharacters;
    private readonly bool hasCorrectLength;

    public VinValidator(string vin)
    {
        ArgumentNullException.ThrowIfNull(vin, nameof(vin));

        this.vin = vin;
        containsDisallowedCharacters = false;
        // 17 is the full VIN length. The length check and the character check are independent, so
        // both run even when the length is wrong.
        this.hasCorrectLength = vin.Length == 17;

        SearchForDisallowedCharacters(vin);
    }

    public string Vin
    {
        get { return vin; }
    }

    /// <summary>
    /// Gets whether this VIN had any instances of disallowed characters at all. 
    /// </summary>
    public bool ContainsDisallowedCharacters
    {
        get { return containsDisallowedCharacters; }
        private set { containsDisallowedCharacters = value; }
    }

    /// <summary>
    /// Gets whether the Vin has a length other than 17.
    /// </summary>
    public bool HasIncorrectLength
    {
        get { return hasCorrectLength == false; }
    }

    /// <summary>
    /// Gets whether the Vin has one or more errors, currently combines any length problems
    /// with the <see cref="ContainsDisallowedCharacters"/> setting.
    /// </summary>
    public bool IssuesDetected
    {
        get
        {
            // A wrong length alone makes this true; otherwise the character result decides.
            if (!this.HasIncorrectLength)
            {
                return this.ContainsDisallowedCharacters;
            }

            return true;
        }
    }

    /// <summary>
    /// Searches a VIN Number for illegal characters, specifically the values of O, I, and Q.
    /// When discovered, the ContainsDisallowedCharacters property is set to true, and no further processing is executed.
    /// </summary>
    /// <param name="vin">The VIN to search.</param>
    private void SearchForDisallowedCharacters(string vin)
    {
        char thisChar;  // single instance of a character inside the vin number to inspect

        // The scan stops at the first disallowed character. An empty string leaves this false.
        this.ContainsDisallowedCharacters = false;

        int charIdx = 0;
        char[] vinChars = vin.ToArray<char>();
        while (charIdx < vinChars.Length)
        {
            thisChar = vinChars[charIdx];
            if (DisallowedCharacters.Contains(thisChar))
            {
                this.ContainsDisallowedCharacters = true;
                return;
            }

            charIdx++;
        }
    }
}
