using UnityEngine;
using Xunit;

// Mail: the list that the server sends after the login (handler 90, stubs/GameServer/replies/sample/mail.txt) kept by
// PlayerSys, the red dot on the city's mail button while a mail is unread, and the mail panel's list (UIMail rows).
[Collection("city")]
public class MailTests
{
    const string Panel = "MainUI/MailPanel/EventReceiver";
    const string MailHint = "MainUI/BasePanel/Bottom_Anchor/Tweener/Buttons/ButtonsPosition/MailButton/Hint";

    static void OpenMail()
    {
        UICamera.Click(NGUIScreen.Find("MainUI/BasePanel/Bottom_Anchor/Tweener/Buttons/ButtonsPosition/MailButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Panel + "/CloseButton") != null);
    }

    static void CloseMail()
    {
        UICamera.Click(NGUIScreen.Find(Panel + "/CloseButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Panel + "/CloseButton") == null);
    }

    // The list row that shows the mail of this title.
    static string Row(string title)
    {
        for (int i = 0; NGUIScreen.Find(Panel + "/List/Grid/" + i) != null; i++)
        {
            if (BootedGame.Label(Panel + "/List/Grid/" + i + "/Title") == title)
            {
                return Panel + "/List/Grid/" + i;
            }
        }
        return null;
    }

    [Fact]
    public void UnreadMailShowsTheRedDotUntilItIsRead()
    {
        Assert.NotNull(NGUIScreen.Find(MailHint));
        OpenMail();
        Assert.Equal("开服礼包", BootedGame.Label(Panel + "/List/Grid/0/Title"));   // unread first
        Assert.Equal("icon_yj", NGUIScreen.Find(Panel + "/List/Grid/0/Mail").GetComponent<UISprite>().spriteName);
        Assert.Equal("系统", BootedGame.Label(Panel + "/List/Grid/0/From"));
        Assert.Equal("icon_jb", NGUIScreen.Find(Panel + "/List/Grid/0/Awards/0/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("icon_zs", NGUIScreen.Find(Panel + "/List/Grid/0/Awards/1/Icon").GetComponent<UISprite>().spriteName);

        UICamera.Click(NGUIScreen.Find(Panel + "/List/Grid/0"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Row("开服礼包") + "/Mail").GetComponent<UISprite>().spriteName == "icon_yj2");
        Assert.Equal("感谢您来到本地服，这是您的开服礼包。", BootedGame.Label(Panel + "/Detail/Content"));
        Assert.NotNull(NGUIScreen.Find(Panel + "/Detail/GetButton"));

        CloseMail();
        Assert.Null(NGUIScreen.Find(MailHint));
    }

    [Fact]
    public void DeletedMailLeavesTheList()
    {
        OpenMail();
        UICamera.Click(NGUIScreen.Find(Row("维护公告")));
        BootedGame.Run(0.1f);
        Assert.Equal("服务器已于今晨完成维护。", BootedGame.Label(Panel + "/Detail/Content"));

        UICamera.Click(NGUIScreen.Find(Panel + "/Detail/DeleteButton"));
        BootedGame.RunUntil(() => Row("维护公告") == null);
        Assert.NotNull(Row("开服礼包"));
        Assert.Null(NGUIScreen.Find(Panel + "/Detail/Content"));
        CloseMail();
    }
}
