// Stand-in for the SocialConnector SNS share plugin: records the last share request and prints it, as the share sheet would show it.
namespace com.welmelia.pocketyb_thai {
public static class SocialConnector {
	public static string[] lastShare_;

	public static void Share(string text, string url, string textureUrl)
	{
		lastShare_ = new string[] { text, url, textureUrl };
		System.Console.WriteLine("[share] " + text.Replace("\n", " ") + " " + url + " " + textureUrl);
	}
}
}
