// Stand-in for the mail composer plugin (MailComposer): no mail client here; the mail is logged.
public static class MailComposer
{
	public static void compose(string toAddress, string subject, string body)
	{
		UnityEngine.Debug.Log("Mail to " + toAddress + ": " + subject + "\n" + body);
	}
}
