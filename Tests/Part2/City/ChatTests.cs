using UnityEngine;
using Xunit;

// Chat (ChatPanel + ChatSys) from the city's chat button: a line sent on the world channel (101) and what the server
// sends back (102, stubs/GameServer/replies/sample/chat.txt) per channel tab; a private line to a player picked by
// the head icon; private lines to others dropped; system lines in every channel and in the marquee.
[Collection("city")]
public class ChatTests
{
    const string Widget = "MainUI/ChatPanel/EventReceiver/Widget";
    const string Rows = Widget + "/ChatList/0";

    static void OpenChat()
    {
        UICamera.Click(NGUIScreen.Find("MainUI/BasePanel/BottomLeft_Anchor/Tweener/ChatButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Widget + "/SendButton") != null);
        BootedGame.Run(0.3f);
    }

    static void CloseChat()
    {
        UICamera.Click(NGUIScreen.Find(Widget + "/CloseButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Widget + "/SendButton") == null);
    }

    static void Tab(int n)
    {
        UICamera.Click(NGUIScreen.Find(Widget + "/Tab/Button" + n));
        BootedGame.Run(0.1f);
    }

    [Fact]
    public void WorldLineAndPrivateLineArriveOnTheirChannels()
    {
        OpenChat();
        UICamera.Type(NGUIScreen.Find(Widget + "/Input/ChatInput"), "大家好");
        UICamera.Click(NGUIScreen.Find(Widget + "/SendButton"));
        BootedGame.RunUntil(() => BootedGame.Label(Rows + "/SystemChatContent(Clone)/Content") != "");

        string screen = NGUIScreen.Dump();
        Assert.Contains(Rows + "/RightChatContent(Clone)/Content  label \"大家好\"", screen);
        Assert.Contains(Rows + "/LeftChatContent(Clone)/Name  label \"[3]罗兰\"", screen);
        Assert.Contains(Rows + "/LeftChatContent(Clone)/Content  label \"欢迎！一起打副本吗？\"", screen);
        Assert.DoesNotContain("艾莉娅，加个好友吧", screen);
        Assert.Equal("系统：今晚22点服务器维护", BootedGame.Label(Rows + "/SystemChatContent(Clone)/Content"));
        Assert.NotNull(NGUIScreen.Find(Widget + "/Tab/Button3/Notice"));   // a new private line
        BootedGame.RunUntil(() => BootedGame.Label("Global/ScrollingPanel/ScrollingMessage") == "系统：今晚22点服务器维护");

        Tab(2);   // guild: only the system line
        screen = NGUIScreen.Dump();
        Assert.Contains(Rows + "/SystemChatContent(Clone)/Content  label \"系统：今晚22点服务器维护\"", screen);
        Assert.DoesNotContain("LeftChatContent", screen);

        // the private line to 罗兰: his head icon, the card's chat button, then the private input
        Tab(1);
        UICamera.Click(NGUIScreen.Find(Rows + "/LeftChatContent(Clone)/Icon"));
        BootedGame.Run(0.1f);
        Assert.Equal("[3]罗兰", BootedGame.Label(Widget + "/PrivateNotice/Root/Background/Name"));
        UICamera.Click(NGUIScreen.Find(Widget + "/PrivateNotice/Root/Background/ChatButton"));
        BootedGame.Run(0.1f);
        Assert.Equal("罗兰", BootedGame.Label(Widget + "/Input/PrivateInput/Name"));
        UICamera.Type(NGUIScreen.Find(Widget + "/Input/PrivateInput"), "好啊");
        UICamera.Click(NGUIScreen.Find(Widget + "/SendButton"));
        BootedGame.RunUntil(() => BootedGame.Label(Rows + "/RightChatContent(Clone)/Content") == "好啊");

        screen = NGUIScreen.Dump();
        Assert.Contains(Rows + "/LeftChatContent(Clone)/Content  label \"艾莉娅，加个好友吧\"", screen);
        Assert.DoesNotContain("莉莉，明天见", screen);   // to someone else: dropped
        Assert.DoesNotContain("欢迎！一起打副本吗？", screen);
        Assert.Contains(Rows + "/SystemChatContent(Clone)/Content  label \"系统：今晚22点服务器维护\"", screen);

        CloseChat();
    }

    [Fact]
    public void PrivateLineWithoutAReceiverShowsNotice722()
    {
        OpenChat();
        Tab(3);
        Assert.Equal("点击玩家头像私聊", BootedGame.Label(Widget + "/Input/PrivateInput/Name"));
        UICamera.Type(NGUIScreen.Find(Widget + "/Input/PrivateInput"), "你好");
        UICamera.Click(NGUIScreen.Find(Widget + "/SendButton"));
        BootedGame.Run(0.1f);

        Assert.Contains("Global/NoticeBar  label \"私聊请点击玩家头像\"", NGUIScreen.Dump());
        Assert.Equal("", NGUIScreen.Find(Widget + "/Input/PrivateInput").GetComponent<UIInput>().value);
        CloseChat();
    }
}
