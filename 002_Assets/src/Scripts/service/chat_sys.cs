/*
 * Keeps received chat messages in memory per channel and sends outgoing ones. Init clears the
 * store, registers OnChat for message 102, and hooks PlayerSys.Reset_ so that a reset clears
 * history. Incoming data is parsed in OnChat, filtered, and filed by AnalyzeChat, which then
 * raises EventUpdateChat for listeners.
 */
using System.Collections.Generic;
using proto;

public static class ChatSys
{
	public static event System.Action<S2CChat> EventUpdateChat;
	// N 个频道， 0：系统，1：世界，2：私聊，3：队伍
	// value 里装得是proto.S2CChat, 这里 S2CChat 表示接收到的聊天信息
	private static Dictionary<int, LinkedList<S2CChat>> ChatList = new Dictionary<int, LinkedList<S2CChat>>();

	private static void Clear()
	{
		ChatList.Clear();
	}

	private static void RegisterMsg()
	{
		HttpGameNetwork.Register(102, OnChat);
	}

	private static void OnReset()
	{
		Clear();
	}

	private static void AppendChat(int channelID, S2CChat msg)
	{
		// A channel's list is created on its first message, so GetChatList returns null for a
		// channel that has had no messages yet.
		if (!ChatList.ContainsKey(channelID))
		{
			LinkedList<S2CChat> itemList = new LinkedList<S2CChat>();
			ChatList.Add(channelID, itemList);
		}
		(ChatList[channelID]).AddLast(msg);
	}

	private static void AnalyzeChat(S2CChat msg)
	{
		// System messages are copied into channels 0 to 3 and also shown as scrolling text. Every
		// other message goes into its own channel and into channel 1, so channel 1 collects all
		// messages.
		bool isForSys = (msg.channel == 0);
		if (isForSys)
		{
			AppendChat(0, msg);
			AppendChat(1, msg);
			AppendChat(2, msg);
			AppendChat(3, msg);
			Global.Instance.SetScrollMsg(msg.content);
		}
		else
		{
			if (msg.channel != 1)
			{
				AppendChat(msg.channel, msg);
			}
			AppendChat(1, msg);
		}
		
		if (EventUpdateChat != null)
		{
			EventUpdateChat(msg);
		}
	}

	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public static LinkedList<S2CChat> GetChatList(int channelID)
	{
		if (!ChatList.ContainsKey(channelID))
		{
			return null;
		}
		else
		{
			return ChatList[channelID];
		}
	}

	public static void Init()
	{
		Clear();
		RegisterMsg();
		PlayerSys.Reset_ += OnReset;
	}

	public static void SendChat(int channeltype, string content, string receiver="")
	{
		if (string.IsNullOrEmpty(content))
		{
			return;
		}

		// A private message (channel 2) needs a receiver; an empty content or a missing receiver
		// sends nothing.
		if (channeltype == 2 && string.IsNullOrEmpty(receiver))
		{
			return;
		}

		C2SChat msg = new C2SChat();
		msg.channel = channeltype;
		msg.receiver = receiver;
		msg.content = content;

		HttpGameNetwork.SendMsg(101, msg);
	}
	
	public static void CheckGuildChat()
	{
		S2CChat msg = new S2CChat();
		msg.channel = 0;
		// Builds a local channel 0 message that never touches the network and feeds it through the
		// same filing path as received messages.
		msg.content = Global.GetSysNotice(999999998);
		AnalyzeChat(msg);
	}

	private static void OnChat(int pid, string sessionId, byte[] data, int size)
	{
		S2CChat msg = new S2CChat();
		msg.Parse(data, 0, size);
		// Private messages are kept only when this player's name is the sender or the receiver.
		if (msg.channel == 2)
		{
			string mName = PlayerSys.GetName();
			if (msg.receiver != mName && msg.sender != mName)
			{
				UnityEngine.Debug.Log("private chat not this client");
				return;
			}
		}
		AnalyzeChat(msg);
	}
}
