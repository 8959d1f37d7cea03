// ReSharper disable once CheckNamespace
internal sealed class ModelRelation
{
    readonly string _table1Name;
    readonly string _table2Name;
    readonly string[] _expectedTable2Names;
    readonly DataType _type;
    readonly AttributeOrigin _mandatory;
    readonly int _column1StartIndex;
    readonly string _column1EndIndex;

    internal ModelRelation(string table1, string role, DataType type, int min, string max, 
        AttributeOrigin mandatory, params string[] table2)
    {
        _table1Name = table1;
        _table2Name = role;
        _type = type;
        _column1StartIndex = min;
        _column1EndIndex = max;
        _mandatory = mandatory;
        
        _expectedTable2Names = table2;
    }

    public string GetElementName() {
        return _table1Name;
    }

    public string GetRelationName() {
        return _table2Name;
    }

    public string[] GetRefTargets() {
        return _expectedTable2Names;
    }

    public DataType GetDataType() {
        return _type;
    }

    public AttributeOrigin GetMandatoryFlag() {
        return _mandatory;
    }

    public int GetMinOccurs() {
        return _column1StartIndex;
    }

    public string GetQualifier() {
        return _column1EndIndex;
    }
}
