/*
 * Plays one round of the matching game. On load it builds a grid of picture boxes sized from
 * Form1.AppConf, gives each cell a pair value and shuffles those values. Clicks turn cards over in
 * twos; matching pairs stay face up, and others are turned back after half a second. A one-second
 * timer starts on the first click. When all pairs are found, the time is stored in Form1.AppRec if
 * it beats the stored best for that difficulty; in trial mode the round ends after 60 seconds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Resources;

namespace Twins1
{
	/// <summary>
	/// Summary description for Form2.
	/// </summary>
	public class Form2 : System.Windows.Forms.Form
	{
		// 声明成员变量
		//---------------

		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// Interval is 1000 ms, so each tick adds one second to iSpent.
		/// </summary>
		private System.Windows.Forms.Timer timer1;

		//指示是否可以点击
		private bool isOK2Click;
		//指示是否是两次点击中的第一次
		private bool isClickFirst;
		/// <summary>
		/// Pair value for each cell index; a face-up card shows imageList1.Images[value + 1], and
		/// image 0 is the card back.
		/// </summary>
		private int[] iMap;
		/// <summary>
		/// True for cells already matched; those cards stay face up and are never turned back.
		/// </summary>
		private bool[] isFind;
		//声明图片单击事件变量
		private System.Windows.Forms.PictureBox pic1;
		private System.Windows.Forms.PictureBox pic2;

		private int iFindCount;	//已找到数
		private int iSpent;		//已用时间

		//--------------结束声明成员变量

		public Form2()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The timer and image list are disposed explicitly because they are not in the
			// Controls collection.
			if( disposing )
			{
				timer1.Dispose();
				imageList1.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form2));
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.timer1 = new System.Windows.Forms.Timer();
			// imageList1
			// 
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
			this.imageList1.ImageSize = new System.Drawing.Size(40, 40);
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.MinimizeBox = false;
			this.Text = "Form2";
			this.Load += new System.EventHandler(this.Form2_Load);

		}
		#endregion

		/// <summary>
		/// 游戏开始
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Form2_Load(object sender, System.EventArgs e)
		{
			this.Text = "找朋友";

			//根据游戏难度修改窗口大小，调用Form1中定义的结构
			this.Width = Form1.AppConf.COL * 40 + 40;
			// For the beginner 4x5 grid this gives a 200x260 window.
			this.Height = Form1.AppConf.ROW * 40 + 60 ;

			//声明变量
			int cols = Form1.AppConf.COL;
			int rows = Form1.AppConf.ROW;

			this.iMap = new int[cols*rows];	//用于记录每个PIC的值
			this.isFind = new bool[cols*rows];	//用于记录单个图片是否被找到
			System.Windows.Forms.PictureBox[ ,] pic = new System.Windows.Forms.PictureBox[cols,rows];
			//在窗口上添加PICTURE BOX控件，每个PIC大小为40X40
			//并且设置text属性为其在窗口中的序号
			for(int i=0; i<rows; i++)
			{
				for(int j=0;j<cols;j++)
				{
					pic[j,i] = new PictureBox();
					pic[j,i].Image = imageList1.Images[0];
					// Each card's Text holds its cell index j + i*cols, which Pic_Click parses
					// back to index iMap and isFind. Cells 0 and 1 get value 0, cells 2 and 3 get
					// value 1, and so on, so each value appears exactly twice on the even-sized
					// grids used (20, 30 or 42 cells). The expert grid needs values 0 to 20, which
					// reach image 21, the last of the 22 images.
					pic[j,i].Text = Convert.ToString(j+(i*cols));
					pic[j,i].Width = 40;  pic[j,i].Height = 40;
					this.Controls.Add(pic[j,i]);
					pic[j,i].Left = pic[j,i].Width * j;
					pic[j,i].Top = pic[j,i].Height * i;
					//为每个PIC添加单击事件
					pic[j,i].Click += new System.EventHandler(this.Pic_Click); 
					//每个PIC赋值为其序号除以2的整数部分
					this.iMap[j+(i*cols)] = (j+(i*cols))/2;
					this.isFind[j+(i*cols)] = false ;
				}
			}

			int Tmp1,Tmp2;
			
			Random ran = new Random(Environment.TickCount);
			//打乱PIC的位置，实质是打乱PIC的值
			for(int i=0;i<cols*rows;i++)
			{
				// Each position is swapped with a random one, so the values move around but each
				// still appears exactly twice.
				Tmp1 = ran.Next(cols*rows);
				Tmp2 = iMap[Tmp1];
				iMap[Tmp1] = iMap[i];
				iMap[i] =Tmp2;
			}
			//Pic窗体加载，可以点击
			isOK2Click = true;

			// While true, the next click is the first card of a pair.
			isClickFirst = true;
			//初始化timer
			timer1.Enabled = false;
			//初始化已找到数
			iFindCount = 0;

			iSpent = 0;
		}

		/// <summary>
		/// 单击单页
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Pic_Click(object sender, System.EventArgs e)
		{
			// Blocks new clicks while a pair is being handled, including clicks that
			// Application.DoEvents dispatches during the mismatch delay.
			if(!isOK2Click)
				return;
			isOK2Click = false;

			//启动计数器
			if(!timer1.Enabled)
				timer1.Enabled = true;

			PictureBox pic = (PictureBox)sender;
			//获取图片Text的整形
			int iPic = Convert.ToInt16(pic.Text);

			//翻页
			pic.Image = imageList1.Images[iMap[iPic] +1];
			//如果是两次点击中的第一次，
			//保存当前pic至pic1
			if(isClickFirst)
			{
				// After the first card the handler returns early, so the toggle at the end runs
				// only after a second card.
				isClickFirst = !isClickFirst;
				isOK2Click = true;

				
				//记录第一次被点击的图片
				pic1 = pic;
				return ;
			}
			pic2 = pic;
			//如果两次单击的图片相同,但是图片状态未变化
			//抚开第一张图片
			if(pic1.Text == pic2.Text && !isFind[Convert.ToInt16(pic1.Text)])
			{
				// Clicking the same unmatched card twice turns it face down again.
				pic1.Image = imageList1.Images[0];
			}
			//如果两次单击的图片的值不同,半秒钟后抚开
			else
			{
				if(iMap[Convert.ToInt16(pic1.Text)] != this.iMap[Convert.ToInt16(pic2.Text)])
				{
					// DoEvents lets the second card paint before Sleep blocks the UI thread for
					// 500 ms.
					Application.DoEvents();
					Thread.Sleep(500);
					//如果两个图片未消除，抚开
					if(!isFind[Convert.ToInt16(pic1.Text)])
					{	
						pic1.Image = imageList1.Images[0];
					}
					if(!isFind[Convert.ToInt16(pic2.Text)])
					{
						pic2.Image = imageList1.Images[0];
					}
				}
				//如果两次单击的图片相同，说明已找到一对
				if(iMap[Convert.ToInt16(pic1.Text)] == iMap[Convert.ToInt16(pic2.Text)])
				{
					//只有消除了未被消除过的图片才增加消除对数变量的值
					if((!isFind[Convert.ToInt16(pic1.Text)]) || (!isFind[Convert.ToInt16(pic2.Text)]))
						this.iFindCount++;
					// The count rises only when at least one card was unmatched, so clicking an
					// already-found pair again does not count twice.
					this.isFind[Convert.ToInt16(pic1.Text)] = true;
					this.isFind[Convert.ToInt16(pic2.Text)] = true;
					this.Text = "找到"+ this.iFindCount.ToString() +"对";
				}
			}
			//如果游戏未结束
			if(this.iFindCount < Form1.AppConf.COL * Form1.AppConf.ROW / 2)
			{
				// The round goes on while fewer than cols*rows/2 pairs are found, for example 10
				// pairs on the 4x5 grid.
				isOK2Click = true;
			}
			else
			{
				//游戏结束，暂停计时器	
				timer1.Enabled = false;
				MessageBox.Show("恭喜！您一共用时："+ iSpent.ToString() +"秒");
				// The difficulty is identified by COL, and the stored time is replaced only by a
				// lower one.
				if (Form1.AppConf.COL==4 && iSpent < Form1.AppRec.BEGINERSCORE)
					Form1.AppRec.BEGINERSCORE= iSpent;
				if (Form1.AppConf.COL==5 && iSpent < Form1.AppRec.EASYSCORE)
					Form1.AppRec.EASYSCORE = iSpent;
				if (Form1.AppConf.COL==6 && iSpent < Form1.AppRec.EXPERTSCORE)
					Form1.AppRec.EXPERTSCORE= iSpent;

				// Closing returns control to Form1's ShowDialog call, which then refreshes the
				// labels.
				this.Close();
			}
			//改变点击状态
			isClickFirst = !isClickFirst;
		}

		/// <summary>
		/// 计数器
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			//iSpent执行一次增加1,用于记录时间
			iSpent++;
			// An unregistered player is stopped on the 61st tick; no time is recorded, because
			// only the win path writes to AppRec.
			if (iSpent > 60 && !Form1.isReg)
			{
				timer1.Enabled = false;
				this.Text = "已用：" + iSpent + "秒";
				MessageBox.Show("试玩时间已到，游戏结束！\n正式版无此限制，请注册获得正式版.");
				this.Close();
			}

		}
	}
}
