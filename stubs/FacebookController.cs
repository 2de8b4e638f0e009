// Stand-in for the Facebook SDK controller: Facebook sign-in is a sign-in service and is not
// rebuilt, so both calls refuse with an alert and store nothing.
public class FacebookController
{
    public static readonly FacebookController Instance = new FacebookController();

    public void FBLogin()
    {
        PopupCanvas.Instance.ShowAlertPopUp("Facebook is not available", false);
    }

    public void FBAppInvite()
    {
        PopupCanvas.Instance.ShowAlertPopUp("Facebook is not available", false);
    }
}
