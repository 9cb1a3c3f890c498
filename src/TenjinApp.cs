/// <summary>
/// Wraps the Tenjin tracker; made on first use, like GameData.
/// </summary>
public class TenjinApp
{
    private const string apiKey = "YOUR_TENJIN_API_KEY";

    static TenjinApp _instance;

    public static TenjinApp Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TenjinApp();
            }

            return _instance;
        }
    }

    public BaseTenjin GetTenjin()
    {
        return Tenjin.getInstance(apiKey);
    }

    public void Connect()
    {
        GetTenjin().Connect();
    }
}
