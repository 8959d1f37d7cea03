namespace NoiseVibrationHarshness.VehicleDetails;

using System.Collections.ObjectModel;
using System.Xml;

/// <summary>Represents a dynamically sized collection of <see cref="ReadOnlyCustomPulley" />s.</summary>
public class CustomPulleyCollection : ObservableCollection<ReadOnlyCustomPulley>
{
    /// <summary>
    /// While true, OnCollectionChanged drops every event, so a bulk load reaches listeners as one
    /// Reset instead of one event per pulley. PropertyChanged for Count is not affected.
    /// </summary>
    private bool suppressCollectionNotification = false;

    /// <summary>Initialises new instance of the <see cref="CustomPulleyCollection" /> class.</summary>
    public CustomPulleyCollection()
    {
    }

    /// <summary>Initialises new instance of the <see cref="CustomPulleyCollection" /> class.</summary>
    /// <param name="initialValues">The initial values.</param>
    public CustomPulleyCollection(CustomPulleyCollection? initialValues = null)
    {
        // A null argument leaves the collection empty.
        if (initialValues is not null)
        {
            this.Clear();
            foreach (ReadOnlyCustomPulley pulley in initialValues)
            {
                this.Add(pulley);
            }
        }
    }

    /// <summary>Initialises new instance of the <see cref="CustomPulleyCollection" /> class.</summary>
    /// <param name="reader">The reader.</param>
    public CustomPulleyCollection(BinaryReader reader) => this.ReadBinary(reader);

    /// <summary>Initialises new instance of the <see cref="CustomPulleyCollection" /> class.</summary>
    /// <param name="pulleyParameterNode">The pulley parameter node.</param>
    public CustomPulleyCollection(XmlNode pulleyParameterNode) => this.ReadXml(pulleyParameterNode);

    /// <summary>Copies the pulleys from the specified collection.</summary>
    /// <param name="source">The source values to copy from.</param>
    public void CopyFrom(CustomPulleyCollection source)
    {
        // The flag is set before Clear, so neither the clear nor the adds reach listeners.
        this.suppressCollectionNotification = true;
        try
        {
            this.Clear();
            foreach (ReadOnlyCustomPulley pulley in source)
            {
                this.Add(pulley);
            }
        }
        finally
        {
            // This calls the base method directly because the override would swallow the event
            // while the flag is still set. The Reset is raised even if copying throws part-way, so
            // listeners resync with whatever was copied.
            base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System
                                             .Collections.Specialized.NotifyCollectionChangedAction.Reset));
            this.suppressCollectionNotification = false;
        }
    }

    /// <summary>Writes the vibrations into specified binary writer.</summary>
    /// <param name="writer">The binary writer.</param>
    public void WriteBinary(BinaryWriter writer)
    {
        // The format is an Int32 count followed by each pulley's own record. ReadBinary expects
        // exactly this order.
        writer.Write(this.Count);
        foreach (ReadOnlyCustomPulley pulley in this)
        {
            pulley.WriteBinary(writer);
        }
    }

    /// <summary>Writes the pulleys into specifed xml nodes.</summary>
    /// <param name="writer">The xml writer.</param>
    public void WriteXml(XmlWriter writer)
    {
        // No count or wrapper is written here; the caller supplies the enclosing element.
        foreach (ReadOnlyCustomPulley pulley in this)
        {
            pulley.WriteXml(writer);
        }
    }

    /// <summary>Reads the values from the specifed binary file.</summary>
    /// <param name="reader">The binary reader.</param>
    public void ReadBinary(BinaryReader reader)
    {
        // Clear runs before the flag is set, so listeners see its Reset as well as the one from
        // the finally block.
        this.Clear();
        this.suppressCollectionNotification = true;
        try
        {
            // A count of zero or less yields an empty collection. If reading fails part-way, the
            // pulleys added so far remain and a Reset is still raised.
            int count = reader.ReadInt32();
            for (int counter = 0; counter < count; counter++)
            {
                ReadOnlyCustomPulley newPulley = new(reader);
                this.Add(newPulley);
            }
        }
        finally
        {
            base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System
                                             .Collections.Specialized.NotifyCollectionChangedAction.Reset));
            this.suppressCollectionNotification = false;
        }
    }

    /// <summary>Reads the values from the specifed XML node. An instance of <see cref="ReadOnlyCustomPulley" /> is added into this collection for each <c>CustomPulley</c> node in the parent node <c>PulleyParameters</c>.</summary>
    /// <param name="pulleyParameterNode">The parent node 'PulleyParameter'.</param>
    public void ReadXml(XmlNode pulleyParameterNode)
    {
        this.Clear();
        this.suppressCollectionNotification = true;
        try
        {
            foreach (object? oneChild in pulleyParameterNode.ChildNodes)
            {
                XmlNode pulleyNode = (XmlNode)oneChild;
                // Whitespace, comments and text nodes are skipped. Elements not named CustomPulley
                // are ignored as well.
                if (pulleyNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (pulleyNode.Name == "CustomPulley")
                {
                    ReadOnlyCustomPulley newPulley = new(pulleyNode);
                    this.Add(newPulley);
                }
            }
        }
        finally
        {
            base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System
                                             .Collections.Specialized.NotifyCollectionChangedAction.Reset));
            this.suppressCollectionNotification = false;
        }
    }

    /// <summary>Writes all values to child nodes in the specified xml node 'PulleyParameters'.</summary>
    /// <param name="pulleyParameterNode">The 'PulleyParameters' node.</param>
    public void UpdatePulleyParametersXmlNode(XmlNode pulleyParameterNode)
    {
        // Only existing CustomPulley elements are removed, so other children survive and repeated
        // updates do not duplicate pulleys.
        CustomPulleyCollection.ClearPulleyParametersXmlNode(pulleyParameterNode);
        foreach (ReadOnlyCustomPulley oneCustomPulley in this)
        {
            oneCustomPulley.AddAsChildXmlNode(pulleyParameterNode);
        }
    }

    /// <inheritdoc />
    protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (!this.suppressCollectionNotification)
        {
            base.OnCollectionChanged(e);
        }
    }

    /// <summary>Removes all child nodes 'CustomPulley' from the specified 'PulleyParameter' node.</summary>
    /// <param name="pulleyParameterNode">The 'PulleyParameter' node.</param>
    private static void ClearPulleyParametersXmlNode(XmlNode pulleyParameterNode)
    {
        IEnumerable<XmlNode> storedCustomPulleyNodes =
            from XmlNode node in pulleyParameterNode.ChildNodes
            where node.NodeType == XmlNodeType.Element && node.Name == "CustomPulley"
            select node;

        // ToList snapshots the matches first, because removing children while enumerating the live
        // ChildNodes list would skip nodes.
        foreach (XmlNode oldChildNode in storedCustomPulleyNodes.ToList())
        {
            pulleyParameterNode.RemoveChild(oldChildNode);
        }
    }
}
