/// <summary>
/// Groups the string constants for the Firebase API key and the app, project and web client
/// identifiers.
/// </summary>
public class FireBaseConfig
{
    public const string API_KEY = "YOUR_FIREBASE_API_KEY";
    public const string APP_ID = "YOUR_APP_ID";
    public const string PROJECT_ID = "YOUR_PROJECT_ID";
    public const string WEB_CLIENT_ID = "YOUR_WEB_CLIENT_ID";
}
