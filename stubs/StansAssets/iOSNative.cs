// Stands in for Stan's Assets' iOS Native result and iCloud types (parameter types of handlers the game never subscribes).
public class ISN_Result
{
    public ISN_Result(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; private set; }
}

public class iCloudData
{
    public iCloudData(string value)
    {
        stringValue = value;
    }

    public string stringValue { get; private set; }
    public bool IsEmpty { get { return string.IsNullOrEmpty(stringValue); } }
}
