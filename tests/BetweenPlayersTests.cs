// J19-J22: chat, support chat, inbox and friend requests, the other player speaking the protocol.
using System.Linq;
using TennisHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test starts a new Game, logs in as a guest and drives it through game.Do commands,
	/// while Peer objects built on that game play the other players; every Peer is disposed before
	/// the test ends, by using or in a finally block.
	/// </summary>
	public class BetweenPlayersTests
	{
		/// <summary>A chat's bubbles in order, "me: text" for my own and "them: text" for the other side's.</summary>
		static string[] Bubbles(RectTransform content) => Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<ChatMsgCell>())
			.Where(c => c).Select(c => (c.name.StartsWith("MsgCellUser") ? "me: " : "them: ") + c.MsgTxt.text).ToArray();

		/// <summary>
		/// The SM payload as raw JSON text, with the receiver's id in rUserId and the message in
		/// msg.
		/// </summary>
		static string ChatData(string to, string msg) => "{\"rUserId\":\"" + to + "\",\"msg\":\"" + msg + "\"}";

		/// <summary>
		/// Read again on every use, so it always gives the id of whoever is logged in at that
		/// moment.
		/// </summary>
		static string Me => GS.Inst.userInfo.ID;

		[Fact]
		public void ChatShowsTheHistoryAndCarriesMessagesBothWays()
		{
			using var game = new Game();
			game.GuestLogin();
			using var other = new Peer(game, "chat-peer");
			// Both messages arrive while no chat is open, so they should only raise the inbox
			// badge and bring the Inbox count to 2.
			other.Send("SM", ChatData(Me, "hi"));
			other.Send("SM", ChatData(Me, "there"));
			game.Until(() => UIHeader.Inst.InboxBuzz.activeSelf && GS.Inst.userInfo.Inbox == "2", "the inbox badge while the chat is closed");

			// Opening the chat with this peer loads both messages in the order they were sent and
			// marks them read, which the next wait checks by the badge going away.
			game.Do("Buddies.OnMessageBtnClick " + other.Id);
			game.Until(() => Bubbles(Chat.Inst.ContentRect).SequenceEqual(new[] { "them: hi", "them: there" }), "the history, newest last");
			game.Until(() => !UIHeader.Inst.InboxBuzz.activeSelf, "the badge cleared once read");

			game.Do("Chat.MsgField = hello");
			// OnSendMsg is called twice on purpose: the Assert.Single below requires that the
			// second call, made after hello was already sent, produces no second SM from this
			// player.
			game.Do("Chat.OnSendMsg");
			game.Do("Chat.OnSendMsg");
			// Waits for both sides at once: my own bubble last in the list, and an SMR reaching
			// the peer with type receiver and the sent text as data.
			game.Until(() => Bubbles(Chat.Inst.ContentRect).LastOrDefault() == "me: hello"
				&& other.Got("SMR").Any(m => (string)m["type"] == "receiver" && (string)m["data"] == "hello"), "the bubble in both games");
			Assert.Single(game.Server.State.ReceivedSnapshot(), r => r.UserId == Me && r.En == "SM");

			other.Send("SM", ChatData(Me, "bye"));
			// A message that arrives while the chat is open is shown at once, and it must be
			// marked read with exactly one RMC.
			game.Until(() => Bubbles(Chat.Inst.ContentRect).LastOrDefault() == "them: bye" && game.Got("RMC") == 1, "their bubble, marked read");
			game.Do("Chat.OnBack");
			// Back empties the bubble list and scales the chat to 0 on x, which is how a closed
			// chat is recognised here.
			game.Until(() => Chat.Inst.ContentRect.childCount == 0 && Chat.Inst.transform.localScale.x == 0, "the chat closed");
		}

		[Fact]
		public void SupportChatOpensOnceFeedbackWasSent()
		{
			using var game = new Game();
			game.GuestLogin();
			// Before any feedback has been sent, the dashboard FB button shows the feedback form;
			// the support chat is only reached after isFeedBackSent turns true.
			game.Do("MainDashBoard.OnButtonClick FB");
			game.Until(() => game.Shows("FEEDBACK"), "the feedback form first");
			game.Do("FeedBackScreen.EmailIDTxt = player@example.com");
			game.Do("FeedBackScreen.DescriptionTxt = nice game");
			game.Do("FeedBackScreen.OnSendButtonClick");
			game.Until(() => GS.Inst.userInfo.isFeedBackSent, "the feedback sent");

			game.Do("SettingScreen.OnSettingBtnClick feedback");
			// The feedback setting now opens the support chat, sending the first MESSAGE_ADMIN and
			// scaling the chat to 1 on x.
			game.Until(() => game.Got("MESSAGE_ADMIN") == 1 && AdminChat.Inst.transform.localScale.x == 1, "the support chat");
			game.Do("AdminChat.MsgField = help me");
			game.Do("AdminChat.OnSendMsg");
			// The fixed answer the other side gives to a support message, shown as their bubble.
			string answer = "them: Thanks for writing to us. The support team will answer you soon.";
			game.Until(() => Bubbles(AdminChat.Inst.ContentRect).SequenceEqual(new[] { "me: help me", answer }), "my message and the answer");

			game.Do("AdminChat.OnBack");
			// The dashboard FB button, once feedback was sent, opens the support chat again; a
			// second MESSAGE_ADMIN has to bring back the same two bubbles.
			game.Do("MainDashBoard.OnButtonClick FB");
			game.Until(() => game.Got("MESSAGE_ADMIN") == 2 && Bubbles(AdminChat.Inst.ContentRect).SequenceEqual(new[] { "me: help me", answer }), "the history from the dashboard");
		}

		[Fact]
		public void InboxRowsOpenDeleteAndBlock()
		{
			using var game = new Game();
			game.GuestLogin();
			using var first = new Peer(game, "inbox-peer-1");
			using var second = new Peer(game, "inbox-peer-2");
			first.Send("SM", ChatData(Me, "one"));
			second.Send("SM", ChatData(Me, "two"));
			game.Until(() => GS.Inst.userInfo.Inbox == "2", "both messages");
			// One reference to the controller's cell list is read by every later wait in this
			// test.
			var cells = InboxListController.Inst.cells;

			game.Do("UIHeader.OnButtonClick 1");
			game.Until(() => cells.Count == 2, "the rows");
			// Both rows start unread, which a row shows by its BG being enabled.
			Assert.All(cells, c => Assert.True(c.BG.enabled));
			// The row that the next InboxCell.BtnAction 0 acts on, taken from GameHost.Live so its
			// id and BG can be checked after the chat.
			var opened = (InboxCell)GameHost.Live("InboxCell");
			string openedId = opened.rUserID;
			game.Do("InboxCell.BtnAction 0");
			game.Until(() => Bubbles(Chat.Inst.ContentRect).Length == 1, "the thread in the chat");
			Assert.False(opened.BG.enabled);
			game.Do("Chat.OnBack");
			game.Do("UIHeader.OnButtonClick 1");
			game.Until(() => cells.Count == 2, "the rows again");
			// After reopening, the opened row must be read and the other unread, whichever peer
			// came first: if openedId is first.Id the ids are (first, second) and their BG values
			// must be (false, true).
			Assert.Equal(new[] { false, true }, new[] { openedId, openedId == first.Id ? second.Id : first.Id }.Select(id => cells.Single(c => c.rUserID == id).BG.enabled));

			// Action 1 deletes after a confirm alert and sends one ID; action 2 then blocks the
			// remaining row, and the block has to reach the server's Blocked list.
			game.Do("InboxCell.BtnAction 1");
			Assert.True(game.Shows("Are you sure you want to delete"));
			game.Do("UIAlert.OnButtonClick OK");
			game.Until(() => cells.Count == 1 && game.Got("ID") == 1, "the deleted row gone");
			string blocked = cells[0].rUserID;
			game.Do("InboxCell.BtnAction 2");
			game.Do("UIAlert.OnButtonClick OK");
			game.Until(() => cells.Count == 0, "the blocked row gone");
			Assert.Contains(blocked, game.Server.State.FindUser(Me).Blocked);
		}

		[Fact]
		public void FriendRequestsAreSentAndAcceptedRejectedOrBlocked()
		{
			using var game = new Game();
			game.GuestLogin();
			using var asked = new Peer(game, "friend-peer-0");
			game.Do("Leaderboard.OpenProfile " + asked.Id);
			game.Until(() => ProfileScreen.Inst.AddFrnd.interactable && ProfileScreen.Inst.AddFrnd.gameObject.activeSelf, "the other player's profile");
			game.Do("ProfileScreen.OnButotnClick add");
			// Clicking add must make the asked peer receive a BRR.
			asked.Next("BRR");
			game.Do("ProfileScreen.OnButotnClick back");

			// Three more peers are created outside a using statement, so the finally block below
			// disposes them.
			var askers = Enumerable.Range(1, 3).Select(i => new Peer(game, "friend-peer-" + i)).ToList();
			try
			{
				foreach (Peer p in askers) p.Send("BR", "{\"rUserId\":\"" + Me + "\"}");
				game.Until(() => UIHeader.Inst.NotifBuzz.activeSelf && GS.Inst.userInfo.Notific == "3", "the notification badge");
				var cells = NotificationListController.Inst.cells;
				game.Do("UIHeader.OnButtonClick 2");
				game.Until(() => cells.Count == 3, "the requests");
				Assert.False(UIHeader.Inst.NotifBuzz.activeSelf);

				// Row actions 0, 1 and 2 accept, reject and block; reject and block wait for a
				// confirm alert, accept does not, and accepting raises Frndz to 1.
				game.Do("NotificCell.BtnAction 0");
				game.Until(() => cells.Count == 2 && GS.Inst.userInfo.Frndz == "1", "the accepted row gone and the friend count");
				game.Do("NotificCell.BtnAction 1");
				game.Do("UIAlert.OnButtonClick OK");
				game.Until(() => cells.Count == 1, "the rejected row gone");
				game.Do("NotificCell.BtnAction 2");
				game.Do("UIAlert.OnButtonClick OK");
				game.Until(() => cells.Count == 0, "the blocked row gone");
				var me = game.Server.State.FindUser(Me);
				// On the server the three requests end as one friend, one blocked user and no
				// request left.
				Assert.True(me.Friends.Count == 1 && me.Blocked.Count == 1 && me.Requests.Count == 0);
			}
			finally { askers.ForEach(p => p.Dispose()); }
		}
	}
}
