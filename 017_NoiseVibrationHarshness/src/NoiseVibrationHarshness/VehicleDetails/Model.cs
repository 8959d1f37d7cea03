/*
 * Holds a vehicle model's make, name, code and year, and raises one change event when any of them
 * changes. Each property setter goes through Set, which updates the field and notifies subscribers
 * unless a bulk load is running. ReadBinary, ReadXml and CopyFrom set the isInInit flag, assign
 * several properties without notifying, raise a single event and then clear the flag. WriteBinary
 * and WriteXml emit make, name and code, and the matching readers take those three back in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NoiseVibrationHarshness.VehicleDetails
{
    public class Model
    {
        /// <summary>
        /// While this is true, Set stores new values without raising ModelChanged, so a bulk update
        /// fires the event once instead of once per field.
        /// </summary>
        private bool isInInit;
        private EventHandler? modelChanged;

        private string make = string.Empty;
        private string name = string.Empty;
        private string code = string.Empty;
        private int    year = 0;

        public Model() : this("N/A", "N/A", "N/A") { }
        public Model(Model source) : this(source.Make, source.Name, source.Code) { }

        public Model(string make, string name, string code)
        {
            Make = make;
            Name = name;            
            Code = code;
        }

        public Model(BinaryReader reader) => ReadBinary(reader);
        public Model(XmlElement reader) => ReadXml(reader);

        #region Events

        /// <summary>
        /// Adds and removes handlers without a lock. Each loop combines or removes against a
        /// snapshot and retries if another thread replaced the field in the meantime, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public event EventHandler ModelChanged
        {
            add
            {
                EventHandler? current = modelChanged;
                EventHandler? previous;
                do
                {
                    previous = current;
                    var combined = (EventHandler?)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref modelChanged, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                EventHandler? current = modelChanged;
                EventHandler? previous;
                do
                {
                    previous = current;
                    var reduced = (EventHandler?)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref modelChanged, reduced, previous);
                }
                while (current != previous);
            }
        }

        #endregion


        #region Properties

        public string Make
        {
            get => make;
            set => Set(ref make, value);
        }

        public string Name
        {
            get => name;
            set => Set(ref name, value);
        }

        public string Code
        {
            get => code;
            private set => Set(ref code, value);
        }

        public int Year
        {
            get => year;
            set => Set(ref year, value);
        }

        #endregion

        #region IO stuff
        public void WriteBinary(BinaryWriter writer)
        {
            // The order here must match ReadBinary, which reads the three strings back in the same
            // sequence.
            writer.Write(Make);
            writer.Write(Name);
            writer.Write(Code);
        }

        public void ReadBinary(BinaryReader reader)
        {
            isInInit = true;

            Make = reader.ReadString();
            Name = reader.ReadString();
            Code = reader.ReadString();

            if (modelChanged is not null) modelChanged(this, EventArgs.Empty);

            isInInit = false;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Make", Make);
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Code", Code);
        }

        public void ReadXml(XmlElement reader)
        {
            // A missing child element yields an empty string rather than null.
            static string SubNodeValue(XmlElement parent, string path)
            {
                // Get the XMLNode with the given path.
                var node = parent.SelectSingleNode(path);

                return node != null ? node.InnerText : string.Empty;
            }

            isInInit = true;

            Make = SubNodeValue(reader, "Make");
            Code = SubNodeValue(reader, "Code");
            Name = SubNodeValue(reader, "Name");            

            if (modelChanged is not null) modelChanged(this, EventArgs.Empty);

            isInInit = false;
        }

        public void CopyFrom(Model source)
        {
            isInInit = true;

            Make = source.Make;
            Name = source.Name;
            Code = source.Code;
            Year = source.Year;

            if (modelChanged is not null) modelChanged(this, EventArgs.Empty);

            isInInit = false;
        }

        #endregion

        private void Set<T>(ref T oldValue, T newValue)
        {
            // A null old value always counts as a change; otherwise Equals decides. Setting Year
            // from 0 to 0 neither assigns nor notifies, while changing Make from "A" to "B"
            // assigns and raises ModelChanged once.
            if ((oldValue == null) || (!oldValue.Equals(newValue)))
            {
                oldValue = newValue;

                if (!isInInit)
                {
                    // Copying the delegate to a local keeps a concurrent unsubscribe from leaving
                    // it null between the check and the call.
                    var handler = modelChanged;
                    if (handler is null) return;

                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
