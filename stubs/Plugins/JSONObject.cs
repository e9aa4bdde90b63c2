// Stand-in for the JSONObject plug-in: parses JSON text with .NET's JSON reader; [key] gives the
// member of an object (null when absent), str the text of a string value.
using System.Text.Json;

public class JSONObject
{
    private readonly JsonElement element;

    public JSONObject(string text)
    {
        using (JsonDocument document = JsonDocument.Parse(text))
        {
            element = document.RootElement.Clone();
        }
    }

    private JSONObject(JsonElement element)
    {
        this.element = element;
    }

    public JSONObject this[string key]
    {
        get
        {
            JsonElement member;
            if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out member))
            {
                return new JSONObject(member);
            }
            return null;
        }
    }

    public string str
    {
        get { return element.ValueKind == JsonValueKind.String ? element.GetString() : null; }
    }
}
