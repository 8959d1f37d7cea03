/*
 * Keeps an in-memory catalogue of vehicle makes, each with its models and engines, in one static
 * list, and reads it from and writes it to XML. Load reads the root element's Version attribute,
 * picks one of three private readers, and may mark the catalogue read-only, which makes Save do
 * nothing. The public Make, Model and Engine objects, and the collections that hand them out,
 * store only integer positions into the static list. They look names up on every access, so after
 * a Load, handles made earlier resolve against the new list.
 */
using System.Globalization;
using System.Xml;
using MelnoZa.Common.Properties;

namespace Velbebex.Common {
    using Resources = MelnoZa.Common.Properties.Resources;
    /// <summary>
    /// All nested types read the static fields directly, so there is one shared catalogue per
    /// process rather than one per object.
    /// </summary>
    public static class VehicleLibrary {
        #region Fields (3)

        /// <summary>
        /// Shared catalogue. Load clears it before parsing. load2 and load1_x replace it with a
        /// newly built list only once parsing completes, while load1_10 appends into the cleared
        /// list at its end. A parse that throws therefore leaves it empty.
        /// </summary>
        private static List<MakeData>
                       makes = [];

        /// <summary>
        /// The sole VehicleMakes instance, exposed through Makes. Its constructor is internal, so
        /// code outside this assembly reaches its instance members, such as Create, Add and the
        /// string indexer, only through this object.
        /// </summary>
        private static readonly VehicleMakes
                           vehicleMakes = new();

        /// <summary>
        /// Set to true by Load when a file's version is not exactly x.0.0.0, when the version is
        /// unsupported, or when parsing fails. No code in this class sets it back to false, so it
        /// stays set for later loads and saves.
        /// </summary>
        private static bool
                           readOnly;

        #endregion Fields

        #region Properties (2)

        /// <summary>
        /// Always returns the same instance. Its static members and its instance members act on the
        /// same shared list.
        /// </summary>
        public static VehicleMakes Makes => vehicleMakes;

        /// <summary>
        /// The private setter means only this class can change the flag. Save checks it before
        /// writing anything.
        /// </summary>
        public static bool Readonly {
            get {
                return readOnly;
            }
            private set {
                readOnly = value;
            }
        }

        #endregion Properties

        #region Methods (3)

        // Public Methods (3) 

        public static void Load(string filename, bool saveBackupFileIfLoadingAnOldFileVersion)
        {
            Version ver;

            // Emptied before parsing. If a reader throws, the catalogue stays empty instead of
            // keeping the makes of an earlier file.
            makes.Clear();

            // Only the unversioned branch can turn this on, and only when the caller asked for a
            // backup.
            bool saveBackupFile = false;

            using XmlTextReader reader = new(filename);

            // The first Read moves onto the first node, which may be the XML declaration.
            // MoveToContent below then skips ahead to the root element.
            _ = reader.Read();

            // The body runs once: every branch either breaks or throws. The loop only gives the
            // branches a block to break out of.
            while (true) {
                reader.MoveToContent();

                // A root other than VehicleLibrary is rejected before any version is looked at.
                if (!reader.IsStartElement("VehicleLibrary")) throw new XmlException("Un-recognised file format");

                ver = new Version(0, 0, 0, 0);
                if (reader.MoveToAttribute("Version")) {
                    ver = new Version(reader.ReadContentAsString());
                    // Moves the reader back to the root element, so the chosen loader sees that
                    // element and its IsEmptyElement flag.
                    _ = reader.MoveToElement();
                }

                // Unversioned files use the Id-linked layout. A parse failure is swallowed and
                // only marks the catalogue read-only, leaving makes empty.
                if (ver == new Version(0, 0, 0, 0)) {
                    try {
                        load1_10(reader);
                    }
                    catch (Exception) {
                        Readonly = true;
                    }
                    // Set after the try/catch, so the backup is still taken when the old file
                    // failed to parse.
                    saveBackupFile = saveBackupFileIfLoadingAnOldFileVersion;
                    break;
                }
                if (ver.Major == 1) {
                    try {
                        load1_x(reader);
                        if (ver != new Version(1, 0, 0, 0)) Readonly = true;
                    }
                    catch (Exception) {
                        Readonly = true;
                    }
                    break;
                }
                if (ver.Major == 2) {
                    try {
                        load2(reader);
                        if (ver != new Version(2, 0, 0, 0)) Readonly = true;
                    }
                    catch (Exception) {
                        Readonly = true;
                    }
                    break;
                }
                // Reached for any other major version, and also for major 0 with a nonzero or
                // short part such as 0.5. Read-only is set before the throw, so a following Save
                // leaves the file untouched.
                Readonly = true;
                throw new XmlException(Resources.MessagePart_Version + " " + ver + " " + Resources.MessagePart_IsNotSupported);
            }

            // The backup is taken after reading and sits beside the original with .bak appended.
            // File.Copy with overwrite false throws if that backup already exists. Any copy
            // failure surfaces as an XmlException with the original exception inside.
            if (saveBackupFile) {
                if (File.Exists(filename)) {
                    try {
                        File.Copy(filename, filename + ".bak", false);
                    }
                    catch (Exception ex) {
                        throw new XmlException(Resources.ExceptionMessage_CouldNotBackup, ex);
                    }
                }
            }
        }

        /// <summary>
        /// A read-only catalogue is skipped without any exception or return value telling the
        /// caller.
        /// </summary>
        public static void Save(string filename) {
            if (!Readonly) {
                try {
                    // Always writes the version 2 layout, whatever version was loaded. Any failure
                    // is rethrown as FileWriteException, with the file name on a new line after
                    // the message.
                    save2(filename);
                }
                catch (Exception ex) {
                    throw new FileWriteException(Resources.ExceptionMessage_CouldNotSaveVehicleLib + Environment.NewLine + filename, ex);
                }
            }
        }

        /// <summary>
        /// Matches a combined "make model" string. Example: " Ford Focus " is trimmed and
        /// lowercased to "ford focus". A make named "Ford" passes the case-insensitive prefix test,
        /// and "Ford" + ' ' + "Focus" equals the input ignoring case, so the model's positions are
        /// returned. The first match in list order wins. Null comes back when nothing matches,
        /// including when more than one space separates the words.
        /// </summary>
        public static Model? FindModel(string str) {
            str = str.Trim().ToLower(CultureInfo.CurrentCulture);
            for (var makeIndex = 0; makeIndex < makes.Count; makeIndex++) {
                // The prefix test only narrows which makes have their models checked. The full
                // string comparison inside decides the result.
                if (str.StartsWith(makes[makeIndex].GetName(), StringComparison.CurrentCultureIgnoreCase)) {
                    for (var modelIndex = 0; modelIndex < makes[makeIndex].GetModels().Count; modelIndex++) {
                        if ((makes[makeIndex].GetName() + ' ' + makes[makeIndex].GetModels()[modelIndex].GetName()).Equals(str, StringComparison.OrdinalIgnoreCase)) {
                            return new Model(makeIndex, modelIndex);
                        }
                    }
                }
            }

            return null;
        }

        #endregion Methods

        #region Classes (9)

        // Public Classes (6) 

        /// <summary>Summary description for Engine.</summary>
        public class Engine : IComparable {
            #region Fields (2)

            /// <summary>
            /// Position in the owning make's engine list. A value of -1 gives an empty Name and
            /// ToString.
            /// </summary>
            private readonly int
                           engineIndex;

            /// <summary>
            /// Position of the owning make in the shared list. No name is copied, so Name is read
            /// afresh on each access.
            /// </summary>
            private readonly int
                           makeIndex;

            #endregion Fields

            #region Constructors (1)

            /// <summary>
            /// Only this assembly can create engines. Every VehicleEngines path passes a position
            /// in the make-level engine list.
            /// </summary>
            internal Engine(int makeIndex, int engineIndex)
            {
                this.makeIndex = makeIndex;
                this.engineIndex = engineIndex;
            }

            #endregion Constructors

            #region Properties (2)

            public string Name => this.engineIndex == -1 ? string.Empty : makes[this.makeIndex].GetEngines()[this.engineIndex].GetName();

            /// <summary>
            /// Builds a new Make handle on each call. It compares equal to any other handle for the
            /// same position.
            /// </summary>
            public Make Make => new(this.makeIndex);

            #endregion Properties

            #region Methods (4)

            // Public Methods (4) 

            public override bool Equals(object? obj)
            {
                // Equality compares positions, not names. Engines with the same name under
                // different makes are unequal, and the same positions stay equal even after a
                // reload changes what they point at.
                if (obj is Engine engine) return engine.makeIndex == this.makeIndex && engine.engineIndex == this.engineIndex;

                return false;
            }

            public int CompareTo(object? obj)
            {
                // Anything that is not an Engine, null included, sorts as -1. Otherwise names are
                // compared ordinally, so "V6" sorts before "v6". Two equal names at different
                // positions compare as 0 even though Equals returns false.
                return !(obj is Engine) ? (-1) : string.Compare(this.ToString(), obj.ToString(), StringComparison.Ordinal);
            }

            public override int GetHashCode()
            {
                // Combines the same two fields that Equals compares, so equal engines always get
                // the same hash.
                return HashCode.Combine(this.makeIndex, this.engineIndex);
            }

            public override string ToString()
            {
                return this.engineIndex == -1 ? string.Empty : this.Name;
            }

            #endregion Methods
        }

        /// <summary>
        /// A view of engines for one make, or for one model when modelIndex is not -1. A model
        /// stores only engine names, so every Engine handed out points into the make-level list.
        /// </summary>
        public class VehicleEngines {
            #region Fields (2)

            private readonly int makeIndex;

            private readonly int modelIndex;

            #endregion Fields

            #region Constructors (2)

            public VehicleEngines(int make, int model)
            {
                this.makeIndex = make;
                this.modelIndex = model;
            }

            /// <summary>
            /// Make-level view. A model index of -1 means no model, and Count and the int indexer
            /// test for it.
            /// </summary>
            public VehicleEngines(int make) : this(make, -1) {

            }

            #endregion Constructors

            #region Properties (3)

            public int Count {
                get {
                    // Counts the make's engines for a make view and the model's engine names for a
                    // model view. The two counts can differ.
                    return this.modelIndex == -1 ? makes[this.makeIndex].GetEngines().Count : makes[this.makeIndex].GetModels()[this.modelIndex].GetEngines().Count;
                }
            }

            public Engine this[int index] {
                get {
                    string engine;
                    int i;

                    // Negative indexes throw before either list is touched.
                    ArgumentOutOfRangeException.ThrowIfNegative(index);

                    if (this.modelIndex == -1) {
                        // In a make view, the index is itself the engine position and is returned
                        // as is when in range.
                        if (index < makes[this.makeIndex].GetEngines().Count) return new Engine(this.makeIndex, index);
                        throw new ArgumentOutOfRangeException("index");
                    }
                    // In a model view, the stored engine name is mapped to the make's engine with
                    // the same name, compared exactly and case-sensitively. Example: model names
                    // ["1.6"] and make engines ["2.0", "1.6"] make index 0 return Engine(make, 1).
                    if (index < makes[this.makeIndex].GetModels()[this.modelIndex].GetEngines().Count) {
                        engine = makes[this.makeIndex].GetModels()[this.modelIndex].GetEngines()[index];
                        for (i = 0; i < makes[this.makeIndex].GetEngines().Count; i++) {
                            if (makes[this.makeIndex].GetEngines()[i].GetName() == engine) return new Engine(this.makeIndex, i);
                        }
                    }

                    // Thrown both for an index past the end and for a model engine name that is
                    // not in the make's list.
                    throw new ArgumentOutOfRangeException("index");
                }
            }

            /// <summary>
            /// Searches the make-level list even in a model view, by exact, case-sensitive name.
            /// The first match wins, and null means absent.
            /// </summary>
            public Engine? this[string engine] {
                get {
                    for (var engineIndex = 0; engineIndex < makes[this.makeIndex].GetEngines().Count; engineIndex++) {
                        if (makes[this.makeIndex].GetEngines()[engineIndex].GetName() == engine) {
                            return new Engine(this.makeIndex, engineIndex);
                        }
                    }

                    return null;
                }
            }

            #endregion Properties

            #region Methods (5)

            // Public Methods (5) 

            public bool Exists(string strEngine)
            {
                // Also searches the make-level list and is case-sensitive, so "v6" is not found
                // when "V6" is stored.
                for (var engineIndex = 0; engineIndex < makes[this.makeIndex].GetEngines().Count; engineIndex++) {
                    if (makes[this.makeIndex].GetEngines()[engineIndex].GetName() == strEngine) {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// New engines are appended to the make's list marked as in the library, so save2
            /// writes them. A model view does not add the name to the model's own list. When the
            /// name already exists, the existing engine is returned. The null-forgiving operator
            /// relies on the name being present after the add.
            /// </summary>
            public Engine Add(string strEngine)
            {
                if (!this.Exists(strEngine)) {
                    makes[this.makeIndex].GetEngines().Add(new EngineData(strEngine, true));
                }

                return this[strEngine]!;
            }

            /// <summary>
            /// Searches this make's models, not its engines, and returns Model handles. Empty or
            /// whitespace-only input yields Model(make, -1), whose Name is empty and whose Engines
            /// is the make-level view.
            /// </summary>
            public Model? FindExact(string strModel) {
                strModel = strModel.Trim().ToLower(CultureInfo.CurrentCulture);

                if (strModel == string.Empty) {
                    return new Model(this.makeIndex, -1);
                }

                for (var modelIndex = 0; modelIndex < makes[this.makeIndex].GetModels().Count; modelIndex++) {
                    // Returns the first model whose name equals the trimmed input, ignoring case
                    // ordinally, or null if none does.
                    if (makes[this.makeIndex].GetModels()[modelIndex].GetName().Equals(strModel, StringComparison.OrdinalIgnoreCase)) {
                        return new Model(this.makeIndex, modelIndex);
                    }
                }

                return null;
            }

            /// <summary>
            /// Empty input returns every model of the make. Input is not trimmed, so " " matches
            /// only names that start with a space. Example: "fo" matches "Focus" and "Fox" but not
            /// "Fiesta". Results keep list order.
            /// </summary>
            public IEnumerable<Model> StartsWith(string str) {
                List<Model> models;
                int i;

                if (str == string.Empty) {
                    return this.ToArray();
                }

                var cStr = str.ToLower(CultureInfo.CurrentCulture);
                models = [];
                for (i = 0; i < makes[this.makeIndex].GetModels().Count; i++) {
                    if (makes[this.makeIndex].GetModels()[i].GetName().ToLower(CultureInfo.CurrentCulture).StartsWith(cStr, StringComparison.OrdinalIgnoreCase)) {
                        models.Add(new Model(this.makeIndex, i));
                    }
                }

                return models;
            }

            public Model[] ToArray()
            {
                // One Model per position, in list order. The length is fixed when the method runs,
                // so models added later are not in the array.
                var models = new Model[makes[this.makeIndex].GetModels().Count];
                for (var modelIndex = 0; modelIndex < models.Length; modelIndex++) {
                    models[modelIndex] = new Model(this.makeIndex, modelIndex);
                }

                return models;
            }

            #endregion Methods
        }

        /// <summary>Summary description for Make.</summary>
        public class Make : IComparable {
            #region Fields (1)

            private readonly int
                           makeIndex;

            #endregion Fields

            #region Constructors (1)

            internal Make(int makeIndex)
            {
                this.makeIndex = makeIndex;
            }

            #endregion Constructors

            #region Properties (4)

            /// <summary>The name of the make.</summary>
            public string Name => makes[this.makeIndex].GetName();

            /// <summary>The models in this library under the current make.</summary>
            public VehicleModels Models {
                get {
                    // Builds a new view on each access. The view reads the list live, so it sees
                    // models added after it was created.
                    return new VehicleModels(this.makeIndex);
                }
            }

            /// <summary>The engines of this make that are already in the library.</summary>
            public VehicleEngines Engines {
                get {
                    // The make-level engine view, the same one VehicleEngines builds when given -1
                    // for the model.
                    return new VehicleEngines(this.makeIndex);
                }
            }

            /// <summary>Gets or sets a value indicating whether the make is in the library.</summary>
            /// <value>True if the make is already in the library.</value>
            public bool InLibrary {
                get {
                    // Passes straight through to the stored flag. save2 and save write only makes
                    // whose flag is true.
                    return makes[this.makeIndex].IsInLibrary();
                }
                set {
                    makes[this.makeIndex].SetInLibrary(value);
                }
            }

            #endregion Properties

            #region Methods (5)

            // Public Methods (5) 

            public static Make Parse(string get) {
                // Goes through Create, so an unknown name is added with InLibrary false and is
                // left out of save2 until that flag is set. A known name, matched
                // case-sensitively, returns the existing make.
                return Makes.Create(get);
            }

            /// <summary>Checks if the other object is the sam make.</summary>
            /// <param name="obj">The other make.</param>
            /// <returns>True if this make equals the other.</returns>
            public override bool Equals(object? obj)
            {
                // Compares only the make position, so two Make handles from different lookups are
                // equal when they point at the same entry.
                return obj is Make make ? make.makeIndex == this.makeIndex : false;
            }

            public int CompareTo(object? obj)
            {
                // Non-Make arguments, null included, give -1. Otherwise the make names are
                // compared ordinally.
                return !(obj is Make) ? (-1) : string.Compare(this.ToString(), obj.ToString(), StringComparison.Ordinal);
            }

            public override int GetHashCode() {
                // Depends only on the position, which matches Equals comparing only the position.
                return 1081323305 + this.makeIndex.GetHashCode();
            }

            /// <summary>The name of the make.</summary>
            /// <returns>The name of the make.</returns>
            public override string ToString() {
                // Reads the name live from the shared list, so it fails if the list has become
                // shorter than the stored position.
                return makes[this.makeIndex].GetName();
            }
            #endregion Methods
        }

        /// <summary>Holds information about a model.</summary>
        public class Model : IComparable {
            #region Fields (2)

            private readonly int
                           makeIndex;

            /// <summary>
            /// A value of -1 marks the empty model that FindExact returns for blank input. Name and
            /// ToString then give an empty string.
            /// </summary>
            private readonly int
                           modelIndex;

            #endregion Fields

            #region Constructors (1)

            internal Model(int makeIndex, int modelIndex)
            {
                this.makeIndex = makeIndex;
                this.modelIndex = modelIndex;
            }

            #endregion Constructors

            #region Properties (3)

            /// <summary>The name of the model.</summary>
            public string Name => this.modelIndex == -1 ? string.Empty : makes[this.makeIndex].GetModels()[this.modelIndex].GetName();

            /// <summary>The make that this model belongs to.</summary>
            /// <returns>The make of this mode.</returns>
            public Make Make => new(this.makeIndex);

            /// <summary>The engines of this model that are already in the library.</summary>
            public VehicleEngines Engines {
                get {
                    // With modelIndex -1, this becomes the make-level view, because VehicleEngines
                    // reads -1 as no model.
                    return new VehicleEngines(this.makeIndex, this.modelIndex);
                }
            }

            #endregion Properties

            #region Methods (5)

            // Public Methods (5) 

            public static Model Parse(Make make, string get) {
                // Uses Models.Add, so unlike Make.Parse a new model is marked as in the library
                // and will be saved.
                return make.Models.Add(get);
            }

            public override bool Equals(object? obj)
            {
                // Equal only when both the make position and the model position match.
                return obj is Model model ? model.makeIndex == this.makeIndex && model.modelIndex == this.modelIndex : false;
            }

            public int CompareTo(object? obj)
            {
                // Non-Model arguments give -1. Otherwise the model names are compared ordinally,
                // without the make.
                return !(obj is Model) ? (-1) : string.Compare(this.ToString(), obj.ToString(), StringComparison.Ordinal);
            }

            public override int GetHashCode()
            {
                // Combines the same two positions that Equals compares.
                return HashCode.Combine(this.makeIndex, this.modelIndex);
            }

            /// <summary>The name of the model.</summary>
            /// <returns>The name of the model.</returns>
            public override string ToString()
            {
                return this.modelIndex == -1 ? string.Empty : makes[this.makeIndex].GetModels()[this.modelIndex].GetName();
            }

            #endregion Methods
        }

        /// <summary>
        /// Holds no state of its own and works on the shared list. Its static members can be called
        /// without the instance, while the indexer, Create and Add need Makes.
        /// </summary>
        public sealed class VehicleMakes {
            #region Constructors (1)

            internal VehicleMakes()
            {
            }

            #endregion Constructors

            #region Properties (1)

            /// <summary>The number of makes in the make to model library.</summary>
            public static int Count {
                get {
                    return makes.Count;
                }
            }

            #endregion Properties

            #region Indexers (1)

            /// <summary>
            /// Exact, case-sensitive match. The first matching make wins, so if two makes share a
            /// name the later one is never returned here.
            /// </summary>
            public Make? this[string make] {
                get {
                    for (var makeIndex = 0; makeIndex < makes.Count; makeIndex++) {
                        if (makes[makeIndex].GetName() == make) {
                            return new Make(makeIndex);
                        }
                    }

                    return null;
                }
            }

            #endregion Indexers

            #region Methods (6)

            // Public Methods (6) 

            /// <summary>An exact match on a make.</summary>
            /// <param name="strMake">The exact make to find.</param>
            /// <returns>The make if found otherwise null.</returns>
            public static Make? FindExact(string strMake)
            {
                // Trims the input and ignores case ordinally, so " FORD " finds "Ford". Returns
                // null when nothing matches. Empty input is not special-cased and matches only a
                // make with an empty name.
                strMake = strMake.Trim().ToLower(CultureInfo.CurrentCulture);

                for (var makeIndex = 0; makeIndex < makes.Count; makeIndex++) {
                    if (strMake.Equals(makes[makeIndex].GetName(), StringComparison.OrdinalIgnoreCase)) {
                        return new Make(makeIndex);
                    }
                }

                return null;
            }

            /// <summary>Find all the makes beginning with the string to search for.</summary>
            /// <param name="str">The string to search for.</param>
            /// <returns>An array of makes.</returns>
            public static Make[] StartsWith(string str)
            {
                // No empty-string shortcut is needed: every name starts with an empty prefix, so
                // "" returns all makes in list order.
                var cStr = str.ToLower(CultureInfo.CurrentCulture);
                List<Make> makeList = [];
                for (var makeIndex = 0; makeIndex < makes.Count; makeIndex++) {
                    if (makes[makeIndex].GetName().ToLower(CultureInfo.CurrentCulture).StartsWith(cStr, StringComparison.OrdinalIgnoreCase)) {
                        makeList.Add(new Make(makeIndex));
                    }
                }

                return makeList.ToArray();
            }

            /// <summary>Converts all the makes in the library to an array.</summary>
            /// <returns>Array of all the makes in the library.</returns>
            public static Make[] ToArray()
            {
                // A snapshot of the current count, with one Make per position.
                var makeArray = new Make[makes.Count];
                for (var makeIndex = 0; makeIndex < makeArray.Length; makeIndex++) {
                    makeArray[makeIndex] = new Make(makeIndex);
                }

                return makeArray;
            }

            /// <summary>Does the list contain this make?</summary>
            /// <param name="strMake">The make to test for.</param>
            /// <returns>True if the make is present in the library.</returns>
            public static bool Exists(string strMake)
            {
                // Exact, case-sensitive comparison, the same test Create and Add use to avoid
                // duplicates.
                for (var makeIndex = 0; makeIndex < makes.Count; makeIndex++) {
                    if (makes[makeIndex].GetName() == strMake) {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>Create a new make.</summary>
            /// <param name="strMake">The name of the new make.</param>
            /// <returns>The new make.</returns>
            public Make Create(string strMake)
            {
                // The check is case-sensitive, so "ford" is added as a separate make when "Ford"
                // exists. New makes start with InLibrary false and are not saved by save2 unless
                // that flag is set later.
                if (!Exists(strMake)) {
                    makes.Add(new MakeData(strMake));
                }

                // The indexer finds either the make just appended or the existing one. With
                // duplicate names it returns the first.
                return this[strMake]!;
            }

            /// <summary>Adds the make to the library.</summary>
            /// <param name="strMake">The make to add.</param>
            /// <returns>The new make.</returns>
            public Make Add(string strMake)
            {
                // Same as Create, except the new make is marked as in the library and so is
                // written by save2.
                if (!Exists(strMake)) {
                    makes.Add(new MakeData(strMake, true));
                }

                return this[strMake]!;
            }
            #endregion Methods
        }
        /// <summary>
        /// A view of one make's models. Every member reads the shared list live instead of keeping
        /// a copy.
        /// </summary>
        public class VehicleModels {
            #region Fields (1)

            private int
                           makeIndex;

            #endregion Fields

            #region Constructors (1)

            public VehicleModels(int make)
            {
                this.makeIndex = make;
            }

            #endregion Constructors

            #region Properties (3)

            public int Count {
                get {
                    return makes[this.makeIndex].GetModels().Count;
                }
            }

            public Model this[int index] {
                get {
                    // Accepts 0 to Count - 1. Any other value, including -1, throws, so the empty
                    // model cannot be obtained through this indexer.
                    return index > -1 && index < makes[this.makeIndex].GetModels().Count ? new Model(this.makeIndex, index) : throw new ArgumentOutOfRangeException("index");
                }
            }

            /// <summary>
            /// Exact, case-sensitive name match. The first hit wins, and null means absent.
            /// </summary>
            public Model? this[string model] {
                get {
                    for (var modelIndex = 0; modelIndex < makes[this.makeIndex].GetModels().Count; modelIndex++) {
                        if (makes[this.makeIndex].GetModels()[modelIndex].GetName() == model) {
                            return new Model(this.makeIndex, modelIndex);
                        }
                    }

                    return null;
                }
            }

            #endregion Properties

            #region Methods (5)

            // Public Methods (5) 

            public bool Exists(string strModel)
            {
                // Case-sensitive, the same test Add uses to decide whether to append.
                for (var modelIndex = 0; modelIndex < makes[this.makeIndex].GetModels().Count; modelIndex++) {
                    if (makes[this.makeIndex].GetModels()[modelIndex].GetName() == strModel) {
                        return true;
                    }
                }

                return false;
            }

            public Model Add(string strModel)
            {
                if (!this.Exists(strModel)) {
                    // New models are marked as in the library. A name that already exists exactly
                    // is not added again, and the existing model is returned.
                    makes[this.makeIndex].GetModels().Add(new ModelData(strModel, true));
                }

                return this[strModel]!;
            }

            /// <summary>
            /// Blank input yields Model(make, -1). Otherwise the trimmed name is matched ignoring
            /// case ordinally, and null means no match.
            /// </summary>
            public Model? FindExact(string strModel) {
                strModel = strModel.Trim().ToLower(CultureInfo.CurrentCulture);

                if (strModel == string.Empty) {
                    return new Model(this.makeIndex, -1);
                }

                for (var modelIndex = 0; modelIndex < makes[this.makeIndex].GetModels().Count; modelIndex++) {
                    if (makes[this.makeIndex].GetModels()[modelIndex].GetName().Equals(strModel, StringComparison.OrdinalIgnoreCase)) {
                        return new Model(this.makeIndex, modelIndex);
                    }
                }

                return null;
            }

            /// <summary>
            /// Empty input returns every model. Other input is lowercased on both sides and used as
            /// an untrimmed prefix.
            /// </summary>
            public IEnumerable<Model> StartsWith(string str) {
                List<Model> models;
                int i;

                if (str == string.Empty) {
                    return this.ToArray();
                }

                var cStr = str.ToLower(CultureInfo.CurrentCulture);
                models = [];
                for (i = 0; i < makes[this.makeIndex].GetModels().Count; i++) {
                    if (makes[this.makeIndex].GetModels()[i].GetName().ToLower(CultureInfo.CurrentCulture).StartsWith(cStr, StringComparison.OrdinalIgnoreCase)) {
                        models.Add(new Model(this.makeIndex, i));
                    }
                }

                return models;
            }

            public Model[] ToArray()
            {
                // Fixed at the current model count, with one handle per position in list order.
                var models = new Model[makes[this.makeIndex].GetModels().Count];
                for (var modelIndex = 0; modelIndex < models.Length; modelIndex++) {
                    models[modelIndex] = new Model(this.makeIndex, modelIndex);
                }

                return models;
            }

            #endregion Methods
        }
        // Private Classes (3) 

        /// <summary>Summary description for a Make.</summary>
        private class MakeData {
            #region Fields (4)

            /// <summary>
            /// Only makes with this flag set are written by save2 and save. Every loader sets it to
            /// true for makes read from a file.
            /// </summary>
            private bool
                           inLibrary;

            private string
                           name;

            /// <summary>
            /// Declared nullable, but every constructor path assigns both lists, and the getters
            /// with the null-forgiving operator rely on that.
            /// </summary>
            private List<EngineData>?
                           engines;

            private List<ModelData>?
                           models;

            #endregion Fields

            #region Constructors (3)

            /// <summary>
            /// The loaders use this constructor, then set the name and the flag themselves.
            /// </summary>
            public MakeData()
                : this(string.Empty)
            {
            }

            public MakeData(string make) : this(make, false) {
            }

            /// <summary>
            /// Creates empty model and engine lists, so callers can add to them straight away.
            /// </summary>
            internal MakeData(string make, bool exists)
            {
                this.SetName(make);
                this.SetInLibrary(exists);
                this.SetModels([]);
                this.SetEngines([]);
            }

            #endregion Constructors

            #region Methods (10)

            // Public Methods (10) 

            /// <summary>Gets a value indicating whether this make is part of the make to model list.</summary>
            /// <value>True if the list contains this make.</value>
            public bool IsInLibrary() {
                return this.inLibrary;
            }

            public void SetInLibrary(bool value) {
                this.inLibrary = value;
            }

            /// <summary>Gets the name of the make.</summary>
            /// <value>The name of the make.</value>
            public string GetName() {
                return this.name;
            }

            public void SetName(string value) {
                this.name = value;
            }

            public List<ModelData> GetModels()
            {
                return this.models!;
            }

            public void SetModels(List<ModelData> value)
            {
                this.models = value;
            }

            public List<EngineData> GetEngines()
            {
                return this.engines!;
            }

            public void SetEngines(List<EngineData> value)
            {
                this.engines = value;
            }

            /// <summary>
            /// Writes a Make element with a Name attribute and each model's element directly inside
            /// it. There is no Models wrapper and no engines, and the InLibrary flags are not
            /// checked.
            /// </summary>
            public void Write(XmlTextWriter xtw) {
                xtw.WriteStartElement("Make");
                xtw.WriteStartAttribute("Name");
                xtw.WriteString(this.GetName());
                xtw.WriteEndAttribute();

                foreach (ModelData model in this.GetModels()) {
                    model.Write(xtw);
                }

                xtw.WriteEndElement();
            }

            /// <summary>The name of the make.</summary>
            /// <returns>The name of the make.</returns>
            public override string ToString()
            {
                return this.GetName();
            }

            #endregion Methods
        }

        /// <summary>Holds information about a model.</summary>
        private class ModelData {
            #region Fields (3)

            private bool
                           inLibrary;

            private string
                           name;

            /// <summary>
            /// Engine names only. VehicleEngines resolves them by exact name against the owning
            /// make's engine list.
            /// </summary>
            private List<string>
                           engines;

            #endregion Fields

            #region Constructors (3)

            public ModelData()
                : this(string.Empty)
            {
            }

            public ModelData(string model) : this(model, false) {
            }

            /// <summary>
            /// Starts with an empty engine list, so the loaders can add names straight away.
            /// </summary>
            internal ModelData(string model, bool exists)
            {
                this.SetName(model);
                this.SetInLibrary(exists);
                this.SetEngines([]);
            }

            #endregion Constructors

            #region Methods (8)

            // Public Methods (8) 

            /// <summary>Gets the name of the model.</summary>
            /// <value>The name of the model.</value>
            public string GetName() {
                return this.name;
            }

            public void SetName(string value) {
                this.name = value;
            }

            public List<string> GetEngines()
            {
                return this.engines;
            }

            public void SetEngines(List<string> value)
            {
                this.engines = value;
            }

            /// <summary>Gets a value indicating whether this model is part of the make to model list.</summary>
            /// <value>True if the list contains this model.</value>
            public bool IsInLibrary() {
                return this.inLibrary;
            }

            public void SetInLibrary(bool value) {
                this.inLibrary = value;
            }

            /// <summary>
            /// Writes the model name as element text, the layout that load1_x and save use, not the
            /// Name attribute that save2 and load2 use.
            /// </summary>
            public void Write(XmlTextWriter xtw) {
                xtw.WriteStartElement("Model");
                xtw.WriteString(this.GetName());
                xtw.WriteEndElement();
            }

            /// <summary>The name of the model.</summary>
            /// <returns>The name of the model.</returns>
            public override string ToString()
            {
                return this.GetName();
            }

            #endregion Methods
        }

        /// <summary>Summary description for an Engine.</summary>
        private class EngineData {
            #region Fields (3)

            private bool
                           inLibrary;

            private string
                           name;

            /// <summary>
            /// Named values read from Attribute elements by load2. Each value is a boxed int,
            /// double or string, depending on the type attribute, and save2 writes the same three
            /// type tags.
            /// </summary>
            private Dictionary<string, object>
                           attributes;

            #endregion Fields

            #region Constructors (3)

            public EngineData()
                : this(string.Empty)
            {
            }

            public EngineData(string engine) : this(engine, false) {
            }

            internal EngineData(string engine, bool exists)
            {
                this.SetName(engine);
                this.SetInLibrary(exists);
                // Starts empty, so an engine with no Attribute children has no cylinder, capacity
                // or power values.
                this.SetAttributes(new Dictionary<string, object>());
            }

            #endregion Constructors

            #region Methods (11)

            // Public Methods (11) 

            /// <summary>Gets the name of the engine.</summary>
            /// <value>The name of the engine.</value>
            public string GetName() {
                return this.name;
            }

            public void SetName(string value) {
                this.name = value;
            }

            public Dictionary<string, object> GetAttributes()
            {
                return this.attributes;
            }

            public void SetAttributes(Dictionary<string, object> value)
            {
                this.attributes = value;
            }

            public int GetCylinderCount()
            {
                // Unboxing needs the exact stored type. A missing key throws KeyNotFoundException,
                // and a value stored as anything other than int throws InvalidCastException.
                return (int)this.GetAttributes()[Resources.AttributeName_CylinderCount];
            }

            public double GetEngineCapacityInLitres()
            {
                // The cast succeeds only for a boxed double. A capacity saved with type int, say
                // 2, is a boxed int and throws InvalidCastException here.
                return (double)this.GetAttributes()[Resources.AttributeName_EngineCapacityInLitres];
            }

            public double GetPowerAtStallInKilowatts()
            {
                return (double)this.GetAttributes()[Resources.AttributeName_PowerAtStallInKilowatts];
            }

            /// <summary>Gets a value indicating whether this engine is part of the make to model list.</summary>
            /// <value>True if the list contains this engine.</value>
            public bool IsInLibrary() {
                return this.inLibrary;
            }

            public void SetInLibrary(bool value) {
                this.inLibrary = value;
            }

            public void Write(XmlTextWriter xtw) {
                xtw.WriteStartElement("Engine");
                // Writes the name as element text, unlike save2, which writes engines with a Name
                // attribute.
                xtw.WriteString(this.GetName());
                xtw.WriteEndElement();
            }

            /// <summary>The name of the engine.</summary>
            /// <returns>The name of the engine.</returns>
            public override string ToString()
            {
                return this.GetName();
            }

            #endregion Methods
        }

        #endregion Classes

        #region Methods (5)

        // Private Methods (5) 

        private static void load2(XmlTextReader xtr)
        {
            // Reads the version 2 layout. Makes hold Make elements with a Name attribute. A Make
            // holds Models, whose Model elements each have a Name attribute and Engine children
            // with a Name attribute. A Make also holds Engines, whose Engine elements hold
            // Attribute elements with Name, type and Value. The reader starts on the root element,
            // and each level loops until it reaches the node that closes it.
            MakeData tmpMake;
            // Built separately and swapped into makes only at the end, so an exception anywhere
            // leaves the list that Load emptied.
            List<MakeData> loadedMakes = [];

            // A self-closing root has no children: one Read steps past it and makes becomes empty.
            if (!xtr.IsEmptyElement) {
                _ = xtr.Read();
                xtr.MoveToContent();
                // Walks the root's children until its end tag. Elements at this level other than
                // Makes are skipped with their contents.
                while (xtr.Name != "VehicleLibrary") {
                    if (xtr.Name == "Makes") {
                        // The name matched but this is not a start tag, so it is reported with its
                        // line and column.
                        if (!xtr.IsStartElement("Makes")) {
                            throw new XmlException(Resources.MessagePart_Expected
                    + " 'Makes' "
                    + Resources.MessagePart_AtLine
                    + " " + xtr.LineNumber
                    + ", column " + xtr.LinePosition);
                        }

                        if (!xtr.IsEmptyElement) {
                            _ = xtr.Read();
                            xtr.MoveToContent();
                            // Runs while the current node is named Make, so the closing Makes tag
                            // ends the loop.
                            while (xtr.Name == "Make") {
                                if (xtr.IsStartElement("Make")) {
                                    tmpMake = new MakeData();
                                    // Every make read from a file counts as in the library, so
                                    // loading and then calling save2 writes it back.
                                    tmpMake.SetInLibrary(true);
                                    // The result of MoveToAttribute is not checked. Whatever value
                                    // is then read becomes the make's name.
                                    _ = xtr.MoveToAttribute("Name");
                                    tmpMake.SetName(xtr.ReadContentAsString());
                                    _ = xtr.MoveToElement();
                                    if (!xtr.IsEmptyElement) {
                                        _ = xtr.Read();
                                        xtr.MoveToContent();
                                        // Walks the make's children until its end tag. The switch
                                        // handles Models and Engines and skips every other element
                                        // whole.
                                        while (xtr.Name != "Make") {
                                            switch (xtr.Name) {
                                                case "Models":
                                                    if (!xtr.IsStartElement("Models")) {
                                                        throw new XmlException(Resources.MessagePart_Expected
                                + " 'Models' "
                                + Resources.MessagePart_AtLine
                                + " " + xtr.LineNumber
                                + ", column " + xtr.LinePosition);
                                                    }

                                                    if (!xtr.IsEmptyElement) {
                                                        _ = xtr.Read();
                                                        xtr.MoveToContent();
                                                        while (xtr.Name == "Model") {
                                                            if (xtr.IsStartElement("Model")) {
                                                                ModelData model = new();
                                                                model.SetInLibrary(true);
                                                                _ = xtr.MoveToAttribute("Name");
                                                                // The Name attribute is checked by node type, so a
                                                                // Model without one keeps the empty default name
                                                                // instead of failing.
                                                                if (xtr.NodeType == XmlNodeType.Attribute) {
                                                                    if (xtr.Name == "Name") {
                                                                        model.SetName(xtr.ReadContentAsString());
                                                                    }
                                                                }

                                                                _ = xtr.MoveToElement();
                                                                if (!xtr.IsEmptyElement) {
                                                                    _ = xtr.Read();
                                                                    xtr.MoveToContent();
                                                                    while (xtr.Name != "Model") {
                                                                        // Only the Name of each Engine child is kept, as a
                                                                        // plain string in the model's list. Other elements
                                                                        // inside the model are skipped.
                                                                        if (xtr.IsStartElement("Engine")) {
                                                                            _ = xtr.MoveToAttribute("Name");
                                                                            if (xtr.NodeType == XmlNodeType.Attribute) {
                                                                                if (xtr.Name == "Name") {
                                                                                    model.GetEngines().Add(xtr.ReadContentAsString());
                                                                                }
                                                                            }

                                                                            _ = xtr.MoveToElement();
                                                                            if (!xtr.IsEmptyElement) {
                                                                                xtr.ReadEndElement();
                                                                            }
                                                                            else {
                                                                                _ = xtr.Read();
                                                                            }
                                                                        }
                                                                        else if (xtr.NodeType == XmlNodeType.Element) {
                                                                            xtr.Skip();
                                                                        }
                                                                    }

                                                                    xtr.ReadEndElement();
                                                                }
                                                                else {
                                                                    _ = xtr.Read();
                                                                }

                                                                // The model is attached even when it lists no
                                                                // engines, in file order.
                                                                tmpMake.GetModels().Add(model);
                                                            }

                                                            xtr.MoveToContent();
                                                        }

                                                        xtr.ReadEndElement();
                                                    }
                                                    else {
                                                        _ = xtr.Read();
                                                    }

                                                    break;

                                                case "Engines":
                                                    if (!xtr.IsStartElement("Engines")) {
                                                        throw new XmlException(Resources.MessagePart_Expected
                                + " 'Engines' "
                                + Resources.MessagePart_AtLine
                                + " " + xtr.LineNumber
                                + ", column " + xtr.LinePosition);
                                                    }

                                                    if (!xtr.IsEmptyElement) {
                                                        _ = xtr.Read();
                                                        xtr.MoveToContent();
                                                        // Make-level engines carry their attributes. The
                                                        // engine name is read without checking that the
                                                        // attribute exists.
                                                        while (xtr.Name == "Engine") {
                                                            if (xtr.IsStartElement("Engine")) {
                                                                EngineData engine = new();
                                                                engine.SetInLibrary(true);
                                                                _ = xtr.MoveToAttribute("Name");
                                                                engine.SetName(xtr.ReadContentAsString());
                                                                _ = xtr.MoveToElement();
                                                                if (!xtr.IsEmptyElement) {
                                                                    _ = xtr.Read();
                                                                    xtr.MoveToContent();
                                                                    while (xtr.Name != "Engine") {
                                                                        if (xtr.IsStartElement("Attribute")) {
                                                                            string? attributeName = null;
                                                                            string? attributeType = null;
                                                                            object? attributeValue = null;
                                                                            _ = xtr.MoveToAttribute("Name");
                                                                            if (xtr.NodeType == XmlNodeType.Attribute) {
                                                                                if (xtr.Name == "Name") {
                                                                                    attributeName = xtr.ReadContentAsString();
                                                                                }
                                                                            }

                                                                            _ = xtr.MoveToAttribute("type");
                                                                            if (xtr.NodeType == XmlNodeType.Attribute) {
                                                                                if (xtr.Name == "type") {
                                                                                    attributeType = xtr.ReadContentAsString();
                                                                                }
                                                                            }

                                                                            _ = xtr.MoveToAttribute("Value");
                                                                            if (xtr.NodeType == XmlNodeType.Attribute) {
                                                                                if (xtr.Name == "Value") {
                                                                                    // The type attribute selects how Value is parsed.
                                                                                    // "int" and "double" use XML number parsing, which
                                                                                    // does not depend on the current culture and matches
                                                                                    // save2's invariant output. Any other or missing
                                                                                    // type keeps the text. Example: type="double"
                                                                                    // Value="1.6" stores a boxed 1.6.
                                                                                    attributeValue = attributeType == "int" ? xtr.ReadContentAsInt() : attributeType == "double" ? xtr.ReadContentAsDouble() : xtr.ReadContentAsString();
                                                                                }
                                                                            }

                                                                            _ = xtr.MoveToElement();
                                                                            if (!xtr.IsEmptyElement) {
                                                                                xtr.ReadEndElement();
                                                                            }
                                                                            else {
                                                                                _ = xtr.Read();
                                                                            }

                                                                            xtr.MoveToContent();
                                                                            // Attribute elements missing Name or Value are
                                                                            // dropped. A repeated Name within one engine makes
                                                                            // Dictionary.Add throw, which Load catches and turns
                                                                            // into a read-only, empty catalogue.
                                                                            if (attributeName != null) {
                                                                                if (attributeValue != null) {
                                                                                    engine.GetAttributes().Add(attributeName, attributeValue);
                                                                                }
                                                                            }
                                                                        }
                                                                        else if (xtr.NodeType == XmlNodeType.Element) {
                                                                            xtr.Skip();
                                                                        }
                                                                    }

                                                                    xtr.ReadEndElement();
                                                                }
                                                                else {
                                                                    _ = xtr.Read();
                                                                }

                                                                // Make-level engines are kept in file order. Their
                                                                // positions become the engine positions that Engine
                                                                // handles store.
                                                                tmpMake.GetEngines().Add(engine);
                                                            }

                                                            xtr.MoveToContent();
                                                        }

                                                        xtr.ReadEndElement();
                                                    }
                                                    else {
                                                        _ = xtr.Read();
                                                    }

                                                    break;

                                                default:
                                                    // Any other child of Make is skipped together with
                                                    // all its contents.
                                                    xtr.Skip();
                                                    break;
                                            }

                                            xtr.MoveToContent();
                                        }

                                        xtr.ReadEndElement();
                                    }
                                    else {
                                        _ = xtr.Read();
                                    }

                                    loadedMakes.Add(tmpMake);
                                }

                                xtr.MoveToContent();
                            }

                            xtr.ReadEndElement();
                        }
                        else {
                            _ = xtr.Read();
                        }
                    }
                    else {
                        xtr.Skip();
                    }

                    xtr.MoveToContent();
                }

                xtr.ReadEndElement();
            }
            else {
                _ = xtr.Read();
            }

            // Swaps in the completed list. Handles created before the load now index into it.
            makes = loadedMakes;
        }

        /// <summary>
        /// Reads the version 1 layout: Makes hold Make elements with a Name attribute, a Make holds
        /// Models, and each Model carries its name as element text. This layout has no engines, so
        /// every make and model ends up with empty engine lists.
        /// </summary>
        private static void load1_x(XmlTextReader xtr)
        {
            MakeData tmpMake;
            List<MakeData> loadedMakes = [];

            if (!xtr.IsEmptyElement) {
                _ = xtr.Read();
                xtr.MoveToContent();
                while (xtr.Name != "VehicleLibrary") {
                    if (xtr.Name == "Makes") {
                        if (!xtr.IsStartElement("Makes")) {
                            throw new XmlException(Resources.MessagePart_Expected
                    + " 'Makes' "
                    + Resources.MessagePart_AtLine
                    + " " + xtr.LineNumber
                    + ", column " + xtr.LinePosition);
                        }

                        if (!xtr.IsEmptyElement) {
                            _ = xtr.Read();
                            xtr.MoveToContent();
                            while (xtr.Name == "Make") {
                                if (xtr.IsStartElement("Make")) {
                                    tmpMake = new MakeData();
                                    tmpMake.SetInLibrary(true);
                                    _ = xtr.MoveToAttribute("Name");
                                    tmpMake.SetName(xtr.ReadContentAsString());
                                    _ = xtr.MoveToElement();
                                    _ = xtr.Read();
                                    xtr.MoveToContent();
                                    while (xtr.Name != "Make") {
                                        xtr.MoveToContent();
                                        // Models is the only child of Make that is read. Other
                                        // elements are skipped whole.
                                        if (xtr.Name == "Models") {
                                            if (!xtr.IsStartElement("Models")) {
                                                throw new XmlException(Resources.MessagePart_Expected
                        + " 'Models' "
                        + Resources.MessagePart_AtLine
                        + " " + xtr.LineNumber
                        + ", column " + xtr.LinePosition);
                                            }

                                            if (!xtr.IsEmptyElement) {
                                                _ = xtr.Read();
                                                xtr.MoveToContent();
                                                while (xtr.Name == "Model") {
                                                    if (xtr.IsStartElement("Model")) {
                                                        ModelData model = new();
                                                        model.SetInLibrary(true);
                                                        // ReadString takes the text content, then
                                                        // ReadEndElement consumes the closing Model tag.
                                                        model.SetName(xtr.ReadString());
                                                        xtr.ReadEndElement();
                                                        tmpMake.GetModels().Add(model);
                                                    }

                                                    xtr.MoveToContent();
                                                }

                                                xtr.ReadEndElement();
                                            }
                                            else {
                                                _ = xtr.Read();
                                            }
                                        }
                                        else if (xtr.NodeType == XmlNodeType.Element) {
                                            xtr.Skip();
                                        }
                                    }

                                    xtr.ReadEndElement();
                                    loadedMakes.Add(tmpMake);
                                }

                                xtr.MoveToContent();
                            }

                            xtr.ReadEndElement();
                        }
                        else {
                            _ = xtr.Read();
                        }

                        // Moves to the next significant node before the loop tests its name again.
                        xtr.MoveToContent();
                    }
                    else {
                        xtr.Skip();
                        xtr.MoveToContent();
                    }
                }

                xtr.ReadEndElement();
            }
            else {
                _ = xtr.Read();
            }

            // Replaces the shared list only after the whole file has been read.
            makes = loadedMakes;
        }

        /// <summary>
        /// Reads the unversioned layout, where makes and models are sibling lists linked by number.
        /// Make elements carry an Id attribute and their name as text. Model elements carry a Make
        /// attribute naming that Id. Example: a Make with Id 3 and text Ford, followed by a Model
        /// with Make 3 and text Focus, puts Focus under Ford.
        /// </summary>
        private static void load1_10(XmlTextReader xtr)
        {
            int currentMake = 0;
            int currentModelMake = 0;
            // Keyed by Id. A duplicate Id makes Add throw. A model whose Make number was never
            // defined, or appears before its Make, throws KeyNotFoundException. Load catches both.
            Dictionary<int, MakeData> loadedMakes = [];

            if (!xtr.IsEmptyElement) {
                _ = xtr.Read();
                while (xtr.Name != "VehicleLibrary") {
                    xtr.MoveToContent();
                    switch (xtr.Name) {
                        case "Makes":
                            if (!xtr.IsStartElement("Makes")) {
                                throw new XmlException(Resources.MessagePart_Expected
                    + " 'Makes' "
                    + Resources.MessagePart_AtLine
                    + " " + xtr.LineNumber
                    + ", column " + xtr.LinePosition);
                            }

                            if (!xtr.IsEmptyElement) {
                                _ = xtr.Read();
                                xtr.MoveToContent();
                                while (xtr.Name == "Make") {
                                    if (xtr.IsStartElement("Make")) {
                                        MakeData tmpMake = new();
                                        tmpMake.SetInLibrary(true);
                                        _ = xtr.MoveToAttribute("Id");
                                        // ReadContentAsInt parses the Id, and non-numeric text
                                        // throws.
                                        currentMake = xtr.ReadContentAsInt();
                                        _ = xtr.MoveToElement();
                                        tmpMake.SetName(xtr.ReadString());
                                        xtr.ReadEndElement();
                                        loadedMakes.Add(currentMake, tmpMake);
                                    }

                                    xtr.MoveToContent();
                                }

                                xtr.ReadEndElement();
                            }
                            else {
                                _ = xtr.Read();
                            }

                            break;

                        case "Models":
                            if (!xtr.IsStartElement("Models")) {
                                throw new XmlException(Resources.MessagePart_Expected
                    + " 'Models' "
                    + Resources.MessagePart_AtLine
                    + " " + xtr.LineNumber
                    + ", column " + xtr.LinePosition);
                            }

                            if (!xtr.IsEmptyElement) {
                                _ = xtr.Read();
                                xtr.MoveToContent();
                                while (xtr.Name == "Model") {
                                    if (xtr.IsStartElement("Model")) {
                                        ModelData model = new();
                                        model.SetInLibrary(true);
                                        _ = xtr.MoveToAttribute("Make");
                                        currentModelMake = xtr.ReadContentAsInt();
                                        _ = xtr.MoveToElement();
                                        model.SetName(xtr.ReadString());
                                        xtr.ReadEndElement();
                                        // The lookup happens while reading, so the Makes section
                                        // has to come before any Models that refer to it.
                                        loadedMakes[currentModelMake].GetModels().Add(model);
                                    }

                                    xtr.MoveToContent();
                                }

                                xtr.ReadEndElement();
                            }
                            else {
                                _ = xtr.Read();
                            }

                            break;
                    }
                }

                xtr.ReadEndElement();
            }
            else {
                _ = xtr.Read();
            }

            // Appends the dictionary's values into the list Load cleared. The Ids are dropped, and
            // positions in makes become the only identity.
            makes.AddRange(loadedMakes.Values);
        }

        /// <summary>
        /// Writes the version 2 layout that load2 reads, skipping makes, models and make-level
        /// engines whose in-library flag is false. The using declaration disposes the writer,
        /// closing the file, when the method ends, including after an exception.
        /// </summary>
        private static void save2(string filename)
        {
            using XmlTextWriter xtw = new (filename, null) {
                Formatting = Formatting.Indented
            };
            xtw.WriteStartDocument();
            xtw.WriteStartElement("VehicleLibrary");
            xtw.WriteStartAttribute("Version");
            xtw.WriteString(new Version(2, 0, 0, 0).ToString());
            xtw.WriteEndAttribute();
            xtw.WriteStartElement("Makes");

            foreach (MakeData make in makes) {
                if (make.IsInLibrary()) {
                    xtw.WriteStartElement("Make");
                    xtw.WriteStartAttribute("Name");
                    xtw.WriteString(make.GetName());
                    xtw.WriteEndAttribute();

                    // The Models wrapper is written whenever the make has any models, even when
                    // none is in the library. That leaves an empty Models element, which load2
                    // steps over.
                    if (make.GetModels().Count > 0) {
                        xtw.WriteStartElement("Models");
                        foreach (ModelData model in make.GetModels()) {
                            if (model.IsInLibrary()) {
                                xtw.WriteStartElement("Model");
                                xtw.WriteStartAttribute("Name");
                                xtw.WriteString(model.GetName());
                                xtw.WriteEndAttribute();

                                // Model engine names are written without a flag check because the
                                // model stores plain strings.
                                foreach (string engine in model.GetEngines()) {
                                    xtw.WriteStartElement("Engine");
                                    xtw.WriteStartAttribute("Name");
                                    xtw.WriteString(engine);
                                    xtw.WriteEndAttribute();
                                    xtw.WriteEndElement();
                                }

                                xtw.WriteEndElement();
                            }
                        }
                        xtw.WriteEndElement();
                    }

                    // As with Models, this wrapper depends only on the engine count, not on how
                    // many engines are in the library.
                    if (make.GetEngines().Count > 0) {
                        xtw.WriteStartElement("Engines");
                        foreach (EngineData engine in make.GetEngines()) {
                            if (engine.IsInLibrary()) {
                                xtw.WriteStartElement("Engine");
                                xtw.WriteStartAttribute("Name");
                                xtw.WriteString(engine.GetName());
                                xtw.WriteEndAttribute();

                                foreach (KeyValuePair<string, object> attribute in engine.GetAttributes()) {
                                    xtw.WriteStartElement("Attribute");

                                    xtw.WriteStartAttribute("Name");
                                    xtw.WriteString(attribute.Key);
                                    xtw.WriteEndAttribute();

                                    xtw.WriteStartAttribute("type");
                                    // The type tag mirrors load2's parse choice. Anything that is
                                    // not an int or a double is tagged string and reloads as a
                                    // string.
                                    if (attribute.Value is int) {
                                        xtw.WriteString("int");
                                    }
                                    else if (attribute.Value is double) {
                                        xtw.WriteString("double");
                                    }
                                    else {
                                        xtw.WriteString("string");
                                    }

                                    xtw.WriteEndAttribute();

                                    xtw.WriteStartAttribute("Value");
                                    // Invariant culture keeps the decimal point a dot, for example
                                    // 1.6 rather than 1,6, which load2's XML number parsing needs.
                                    xtw.WriteString(Convert.ToString(attribute.Value, CultureInfo.InvariantCulture));
                                    xtw.WriteEndAttribute();

                                    xtw.WriteEndElement();
                                }
                                xtw.WriteEndElement();
                            }
                        }

                        xtw.WriteEndElement();
                    }

                    xtw.WriteEndElement();
                }
            }

            // Closes Makes, then VehicleLibrary, before the document is ended.
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            xtw.WriteEndDocument();
        }

        private static void save(string filename)
        {
            using XmlTextWriter xtw = new (filename, null) {
                Formatting = Formatting.Indented
            };
            xtw.WriteStartDocument();
            xtw.WriteStartElement("VehicleLibrary");
            xtw.WriteStartAttribute("Version");
            xtw.WriteString(new Version(1, 0, 0, 0).ToString());
            xtw.WriteEndAttribute();
            xtw.WriteStartElement("Makes");

            foreach (MakeData make in makes) {
                if (make.IsInLibrary()) {
                    xtw.WriteStartElement("Make");
                    xtw.WriteStartAttribute("Name");
                    xtw.WriteString(make.GetName());
                    xtw.WriteEndAttribute();
                    // The Models wrapper is written for every in-library make, even one with no
                    // models.
                    xtw.WriteStartElement("Models");

                    foreach (ModelData model in make.GetModels()) {
                        if (model.IsInLibrary()) {
                            xtw.WriteStartElement("Model");
                            // WriteValue writes the name as escaped element text, which load1_x
                            // reads back with ReadString.
                            xtw.WriteValue(model.GetName());
                            xtw.WriteEndElement();
                        }
                    }

                    xtw.WriteEndElement();
                    xtw.WriteEndElement();
                }
            }

            xtw.WriteEndElement();
            xtw.WriteEndElement();

            xtw.WriteEndDocument();
        }

        #endregion Methods
    }
}
