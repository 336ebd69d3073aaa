/*
 * Shapes of a user-fields response: a status and a list of custom fields. A field's Value is true
 * only when its string is exactly "1".
 */
using System.Collections.Generic;

public class GetUserFieldsResponse
{
    public string status;
    public List<UserCustomFieldData> data;
}

public class UserCustomFieldData
{
    public int id;
    public string name;
    public string value;
    public string type;

    public bool Value
    {
        get { return value == "1"; }
    }
}
