/*
 * Plays the game through its real forms: the tests click buttons by invoking the protected
 * OnClick, and they read private fields by reflection. A click that opens Form2 or a message box
 * blocks inside a modal loop. ClickModal therefore starts timers before clicking: one hands the
 * opened Form2 to a play action, and the other records and closes each message box. The
 * constructor and Dispose delete the record file, so every test starts with none.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Form1.AppConf 和 AppRec 是静态的，new Form1() 会重置它们
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Twins1.Tests
{
	/// <summary>
	/// 通过两个窗体本身来玩：点击走真实的 OnClick，模态窗口和消息框由计时器在其循环中处理
	/// </summary>
	public class GameTests : IDisposable
	{
		/// <summary>
		/// The leading backslash resolves against the root of the current drive. This gives the
		/// fixed location that Form1 reads records from and writes them to.
		/// </summary>
		const string RecordFile = @"\twins.rec";
		readonly List<string> messages = new List<string>();
		Form1 main;

		public GameTests()
		{
			File.Delete(RecordFile);
		}

		public void Dispose()
		{
			if (main != null)
				main.Dispose();
			File.Delete(RecordFile);
		}

		static object Get(object obj, string field)
		{
			// GetField returns null for an unknown name, so a misspelled field fails here with a
			// NullReferenceException.
			return obj.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
		}

		static void Click(Control control)
		{
			// OnClick raises the Click event directly, so no mouse input is needed.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		string Label(string name)
		{
			return ((Control)Get(main, name)).Text;
		}

		string[] Board()
		{
			return new[] { Label("lblBeginer"), Label("lblEasy"), Label("lblExpert") };
		}

		void Start()
		{
			main = new Form1();
			main.Show();
		}

		/// <summary>
		/// 点击 Form1 的按钮；其间打开的 Form2 交给 play 一次，每个消息框记下内容后关闭。
		/// 计时器在自己的 Tick 中不会再次触发，所以关消息框的是另一个计时器
		/// </summary>
		Form2 ClickModal(string button, Action<Form2> play = null)
		{
			Form2 game = null;
			Timer closer = new Timer(), player = new Timer();
			closer.Interval = player.Interval = 20;
			closer.Tick += (sender, e) =>
			{
				// The forms are copied to an array first, because closing a form changes OpenForms
				// during enumeration. A message box is recognised by its type name, and its text
				// is read from a private field.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
					if (form.GetType().Name == "MessageBoxForm")
					{
						messages.Add((string)Get(form, "msgbox_text"));
						form.Close();
					}
			};
			player.Tick += (sender, e) =>
			{
				game = Application.OpenForms.OfType<Form2>().FirstOrDefault();
				if (game != null)
				{
					// The timer stops before play runs, so play runs once even if it pumps
					// messages itself.
					player.Stop();
					play(game);
				}
			};
			closer.Start();
			if (play != null)
				player.Start();
			// This returns only after every modal window opened by the click has closed. The
			// returned game can then be inspected even though it is closed.
			Click((Control)Get(main, button));
			closer.Dispose();
			player.Dispose();
			return game;
		}

		static Control Card(Form2 game, int index)
		{
			// Single throws unless exactly one control's text equals the index.
			return game.Controls.Cast<Control>().Single(c => c.Text == index.ToString());
		}

		static void ClickPairs(Form2 game)
		{
			// iMap gives each card a pair value. The loop clicks both positions of value 0, then
			// both positions of value 1, and so on, so every two clicks make a match. For example,
			// map {1,0,0,1} is clicked as 1,2 and then 0,3.
			int[] map = (int[])Get(game, "iMap");
			for (int value = 0; value < map.Length / 2; value++)
				for (int i = 0; i < map.Length; i++)
					if (map[i] == value)
						Click(Card(game, i));
		}

		[Fact]
		public void StartShowsTrialVersionAndBoard()
		{
			Start();
			Assert.Equal("找朋友", main.Text);
			Assert.Equal("找朋友 试用版", Label("lblVersion"));
			Assert.True(((Control)Get(main, "btnReg")).Visible);
			Assert.NotNull(((PictureBox)Get(main, "pictureBox1")).Image);
			Assert.Equal(new[] { "入门：9999", "简单：9999", "挑战：9999" }, Board());
		}

		[Theory]
		[InlineData("btnBeginer", 20, "lblBeginer", "入门：0")]
		[InlineData("btnEasy", 30, "lblEasy", "简单：0")]
		[InlineData("btnExpert", 42, "lblExpert", "挑战：0")]
		public void EachLevelPlaysToTheTimeMessage(string button, int cards, string label, string best)
		{
			Start();
			int count = 0;
			Form2 game = ClickModal(button, g => { count = g.Controls.Count; ClickPairs(g); });
			Assert.Equal(cards, count);
			Assert.Equal("找到" + cards / 2 + "对", game.Text);
			Assert.Equal(new[] { "恭喜！您一共用时：0秒" }, messages);
			Assert.Equal(best, Label(label));
			// Only the level that was played gets a new best.
			Assert.Equal(1, Board().Count(text => text.EndsWith("：0")));
		}

		[Fact]
		public void CardsTurnBackUnlessTheyPair()
		{
			Start();
			// These are set after Start, because new Form1 resets AppConf. A 4×5 grid makes the
			// Form2 created here lay out 20 cards.
			Form1.AppConf.COL = 4;
			Form1.AppConf.ROW = 5;
			using (Form2 game = new Form2())
			{
				game.Show();
				int[] map = (int[])Get(game, "iMap");
				// partner holds card 0's pair value; other is the first card that does not. The
				// top-left pixel tells the card back from a face.
				int a = 0, partner = Array.IndexOf(map, map[0], 1), other = Array.FindIndex(map, v => v != map[0]);
				Func<int, Color> face = i => ((Bitmap)((PictureBox)Card(game, i)).Image).GetPixel(0, 0);
				Color back = face(a);
				Action<int, int> turn = (i, j) => { Click(Card(game, i)); Click(Card(game, j)); };

				turn(a, a);
				Assert.Equal(back, face(a));
				turn(a, other);
				Assert.Equal(new[] { back, back }, new[] { face(a), face(other) });
				// 不成对时 DoEvents 期间到来的点击被忽略
				int third = Array.FindIndex(map, v => v != map[0] && v != map[other]);
				// The queued click runs only when the message loop is pumped, which happens during
				// the next pair's wait.
				game.BeginInvoke((Action)(() => Click(Card(game, third))));
				turn(a, other);
				Assert.Equal(new[] { back, back, back }, new[] { face(a), face(other), face(third) });
				turn(a, partner);
				Assert.NotEqual(back, face(a));
				Assert.Equal(face(a), face(partner));
				// Clicking a matched pair again does not raise the count.
				turn(partner, a);
				turn(a, a);
				Assert.NotEqual(back, face(a));
				Assert.Equal("找到1对", game.Text);
			}
		}

		[Fact]
		public void ClosingAGameMidwayStopsItsTimer()
		{
			Start();
			Form2 game = ClickModal("btnBeginer", g => { Click(Card(g, 0)); g.Close(); });
			Assert.False(((Timer)Get(game, "timer1")).Enabled);
		}

		[Fact]
		public void TrialGameStopsAt61SecondsWithoutATime()
		{
			Start();
			// The play action leaves the game open, so ClickModal returns only after the trial
			// limit ends it.
			Form2 game = ClickModal("btnBeginer", g => Click(Card(g, 0)));
			Assert.Equal("已用：61秒", game.Text);
			Assert.Equal(new[] { "试玩时间已到，游戏结束！\n正式版无此限制，请注册获得正式版." }, messages);
			Assert.Equal("入门：9999", Label("lblBeginer"));
		}

		[Fact]
		public void RefusedCodesKeepTheTrial()
		{
			Start();
			foreach (string code in new[] { "", "1234567890123456" })
			{
				((Control)Get(main, "txtRegCode")).Text = code;
				ClickModal("btnReg");
			}
			Assert.Equal(new[] { "注册码错误！", "注册码错误！" }, messages);
			Assert.False(Form1.isReg);
			Assert.Equal("找朋友 试用版", Label("lblVersion"));
			Assert.True(((Control)Get(main, "btnReg")).Visible);
		}

		[Fact]
		public void ExpertClearsAStoredCodeThatFails()
		{
			// The four lines are the beginner, easy and expert bests, followed by a registration
			// code.
			File.WriteAllText(RecordFile, "30\n40\n50\n1234567890123456\n");
			Start();
			ClickModal("btnExpert", g => g.Close());
			Assert.False(Form1.isReg);
			main.Close();
			Assert.Equal(new[] { "30", "40", "50", "" }, File.ReadAllLines(RecordFile));
		}

		[Fact]
		public void RecordsAreReadAtStartAndWrittenOnClose()
		{
			File.WriteAllText(RecordFile, "30\n40\n50\nabc\n");
			Start();
			Assert.Equal(new[] { "入门：30", "简单：40", "挑战：50" }, Board());
			ClickModal("btnBeginer", ClickPairs);
			main.Close();
			// Here the code line is written back unchanged, unlike the code cleared in the expert
			// test.
			Assert.Equal(new[] { "0", "40", "50", "abc" }, File.ReadAllLines(RecordFile));
		}

		[Fact]
		public void MissingOrGarbledRecordsGive9999()
		{
			Start();
			Form1.APPRECORD missing = main.ReadRecord();
			// Scores read as 30, 9999, 9999: after the unreadable line, the readable 50 is not
			// used either.
			File.WriteAllText(RecordFile, "30\nx\n50\n");
			Form1.APPRECORD garbled = main.ReadRecord();
			Assert.Equal(new object[] { 9999, 9999, 9999, "" }, new object[] { missing.BEGINERSCORE, missing.EASYSCORE, missing.EXPERTSCORE, missing.REGCODE });
			Assert.Equal(new object[] { 30, 9999, 9999, "" }, new object[] { garbled.BEGINERSCORE, garbled.EASYSCORE, garbled.EXPERTSCORE, garbled.REGCODE });
		}
	}
}
