// ReSharper disable once CheckNamespace
internal sealed class ModelRelation
{
    readonly string _elementName;
    readonly string _relationName;
    readonly string[] _refTargets;
    readonly DataType _type;
    readonly AttributeOrigin _mandatory;
    readonly int _minOccurs;
    readonly string _maxOccurs;

    /// <summary>
    /// Stores every argument as given, with no checks; refTargets comes last because it is a params
    /// array, so callers may list any number of target names after the flag.
    /// </summary>
    internal ModelRelation(string elementName, string relationName, DataType type, int min, string max, 
        AttributeOrigin mandatory, params string[] refTargets)
    {
        _elementName = elementName;
        _relationName = relationName;
        _type = type;
        _minOccurs = min;
        _maxOccurs = max;
        _mandatory = mandatory;
        
        // The array reference itself is kept: calling with no targets stores an empty array, while
        // passing null explicitly stores null.
        _refTargets = refTargets;
    }

    public string GetElementName() {
        return _elementName;
    }

    public string GetRelationName() {
        return _relationName;
    }

    public string[] GetRefTargets() {
        // Returns the stored array itself, so changes a caller makes to its elements are seen by
        // every later caller.
        return _refTargets;
    }

    public DataType GetDataType() {
        return _type;
    }

    public AttributeOrigin GetMandatoryFlag() {
        return _mandatory;
    }

    public int GetMinOccurs() {
        return _minOccurs;
    }

    public string GetMaxOccurs() {
        return _maxOccurs;
    }
}
