/*
 * Runs the launcher window of a pair-matching game. At load it reads the best times and a
 * registration code from a record file, checks the code, and shows either the trial or the
 * full-version layout. Each difficulty button writes the board size into the static AppConf and
 * then opens Form2 as a modal dialog. Form2 reads AppConf and isReg, and may lower a best time in
 * the static AppRec, so the labels are refreshed after the dialog closes. AppRec is written back
 * to the file when this form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Twins1
{	
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnExpert;
		private System.Windows.Forms.Button btnEasy;
		private System.Windows.Forms.Button btnBeginer;
		//main
		private System.Windows.Forms.MainMenu mainMenu1;

		//---------------------宏定义为结构
		//行列参数
		public struct APPCONFIG
		{
			/// <summary>
			/// Set by the difficulty buttons just before Form2 is created; Form2 reads it in its
			/// Load handler to size the board.
			/// </summary>
			public int ROW;	//游戏地图行数
			public int COL;	//游戏地图列数
		} // APPCONFIG;

		//保存最少步数
		/// <summary>
		/// 一个记录结构，用于存储程序信息
		/// </summary>
		public struct APPRECORD
		{
			public string REGCODE;
			/// <summary>
			/// Best times in seconds; ReadRecord turns a missing or zero value into 9999, so any
			/// finished game beats it.
			/// </summary>
			public int BEGINERSCORE;
			public int EASYSCORE;
			public int EXPERTSCORE;
		} // APPRECORD;

		//全局变量
		//-------------------全局变量
		public static APPCONFIG AppConf;
		/// <summary>
		/// Static so that Form2 can read and update the record without holding a reference to this
		/// form.
		/// </summary>
		public static APPRECORD AppRec;
		private System.Windows.Forms.Button btnReg;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblBeginer;
		private System.Windows.Forms.Label lblExpert;
		private System.Windows.Forms.Label lblEasy;
		private System.Windows.Forms.TextBox txtRegCode;
		private System.Windows.Forms.Label lbl2;
		/// <summary>
		/// Set at load by VerifyReg1, rechecked by VerifyReg2 in the expert button handler, and
		/// read by Form2's timer to apply the trial time limit.
		/// </summary>
		public static bool isReg;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// AppRec is replaced in Form1_Load by the result of ReadRecord.
			AppConf = new APPCONFIG();
			AppRec = new APPRECORD();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.btnExpert = new System.Windows.Forms.Button();
            this.btnEasy = new System.Windows.Forms.Button();
            this.btnBeginer = new System.Windows.Forms.Button();
            this.btnReg = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblBeginer = new System.Windows.Forms.Label();
            this.lblEasy = new System.Windows.Forms.Label();
            this.lblExpert = new System.Windows.Forms.Label();
            this.txtRegCode = new System.Windows.Forms.TextBox();
            this.lbl2 = new System.Windows.Forms.Label();
            // 
            // btnExpert
            // 
            this.btnExpert.Location = new System.Drawing.Point(168, 16);
            this.btnExpert.Size = new System.Drawing.Size(48, 24);
            this.btnExpert.Text = "挑战";
            this.btnExpert.Click += new System.EventHandler(this.btnExpert_Click);
            // 
            // btnEasy
            // 
            this.btnEasy.Location = new System.Drawing.Point(92, 16);
            this.btnEasy.Size = new System.Drawing.Size(48, 24);
            this.btnEasy.Text = "简单";
            this.btnEasy.Click += new System.EventHandler(this.btnEasy_Click);
            // 
            // btnBeginer
            // 
            this.btnBeginer.Location = new System.Drawing.Point(16, 16);
            this.btnBeginer.Size = new System.Drawing.Size(48, 24);
            this.btnBeginer.Text = "入门";
            this.btnBeginer.Click += new System.EventHandler(this.btnBeginer_Click);
            // 
            // btnReg
            // 
            this.btnReg.Location = new System.Drawing.Point(176, 116);
            this.btnReg.Size = new System.Drawing.Size(40, 24);
            this.btnReg.Text = "升级";
            this.btnReg.Click += new System.EventHandler(this.btnReg_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 48);
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(64, 64);
            this.lblVersion.Size = new System.Drawing.Size(144, 16);
            this.lblVersion.Text = "label1";
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.label1.Location = new System.Drawing.Point(16, 153);
            this.label1.Size = new System.Drawing.Size(100, 19);
            this.label1.Text = "英雄榜：";
            this.label1.ParentChanged += new System.EventHandler(this.label1_ParentChanged);
            // 
            // lblBeginer
            // 
            this.lblBeginer.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblBeginer.Location = new System.Drawing.Point(40, 177);
            this.lblBeginer.Size = new System.Drawing.Size(144, 19);
            this.lblBeginer.Text = "label2";
            this.lblBeginer.ParentChanged += new System.EventHandler(this.lblBeginer_ParentChanged);
            // 
            // lblEasy
            // 
            this.lblEasy.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblEasy.Location = new System.Drawing.Point(40, 205);
            this.lblEasy.Size = new System.Drawing.Size(144, 23);
            this.lblEasy.Text = "label2";
            this.lblEasy.ParentChanged += new System.EventHandler(this.lblEasy_ParentChanged);
            // 
            // lblExpert
            // 
            this.lblExpert.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblExpert.Location = new System.Drawing.Point(40, 233);
            this.lblExpert.Size = new System.Drawing.Size(144, 16);
            this.lblExpert.Text = "label3";
            // 
            // txtRegCode
            // 
            this.txtRegCode.Location = new System.Drawing.Point(16, 116);
            this.txtRegCode.Size = new System.Drawing.Size(152, 21);
            this.txtRegCode.Text = "";
            this.txtRegCode.TextChanged += new System.EventHandler(this.txtRegCode_TextChanged);
            // 
            // lbl2
            // 
            this.lbl2.Location = new System.Drawing.Point(8, 92);
            this.lbl2.Size = new System.Drawing.Size(160, 16);
            this.lbl2.Text = "输入注册码升级为正式版：";
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(240, 264);
            this.Controls.Add(this.lbl2);
            this.Controls.Add(this.txtRegCode);
            this.Controls.Add(this.lblExpert);
            this.Controls.Add(this.lblEasy);
            this.Controls.Add(this.lblBeginer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnReg);
            this.Controls.Add(this.btnExpert);
            this.Controls.Add(this.btnEasy);
            this.Controls.Add(this.btnBeginer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Closed += new System.EventHandler(this.Form1_Closed);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			System.Windows.Forms.Application.Run(new Form1());
		}

        /// <summary>
        /// 窗口加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			this.Text = "找朋友";

			// Must run before the check below, because REGCODE comes from the file; ReadRecord
			// gives an empty string, not null, when nothing was read.
			AppRec = ReadRecord();	// 读取配置

			//验证注册码
			isReg = VerifyReg1(AppRec.REGCODE);
			if(isReg == false)
			{
				btnReg.Visible = true;
				lblVersion.Text = "找朋友 试用版";
			}
			else
			{
				btnReg.Visible = false;
				lblVersion.Text = "找朋友 正式版";
				lbl2.Visible = false;
				txtRegCode.Visible = false;
				btnReg.Visible = false;
			}
			// Shows 9999 for any difficulty that has no recorded time yet.
			lblBeginer.Text = "入门："+AppRec.BEGINERSCORE;
			lblEasy.Text = "简单："+AppRec.EASYSCORE;
			lblExpert.Text = "挑战："+AppRec.EXPERTSCORE;
		}

		/// <summary>
		/// 验证1
		/// </summary>
		/// <param name="strRegCode"></param>
		/// <returns></returns>
		public static bool VerifyReg1(string strRegCode)
		{
			// Only the length and a fixed three-character prefix are checked here; the other
			// characters are not examined.
			if (strRegCode.Length == 16 && strRegCode.Substring(0, 3) == "871")
				return true;
			return false;
		}

		/// <summary>
		/// 验证2
		/// </summary>
		/// <param name="strRegCode"></param>
		/// <returns></returns>
		public static bool VerifyReg2(string strRegCode)
		{
			if (strRegCode.Length != 16)
				return false;
			// 计算校验
			string strCheckCode = "";
			// For a 16-character code this is Substring(4, 6), so characters 4 to 9 are each
			// mapped through the table to one digit. A non-digit adds nothing, which leaves the
			// result shorter than six characters so the comparison below fails.
			foreach (char ch in strRegCode.Substring(4, strRegCode.Length - 10))
				switch (ch)
				{
					case '0': strCheckCode += "7"; break;
					case '1': strCheckCode += "2"; break;
					case '2': strCheckCode += "9"; break;
					case '3': strCheckCode += "8"; break;
					case '4': strCheckCode += "0"; break;
					case '5': strCheckCode += "1"; break;
					case '6': strCheckCode += "4"; break;
					case '7': strCheckCode += "3"; break;
					case '8': strCheckCode += "5"; break;
					case '9': strCheckCode += "6"; break;
				}
			// The last six characters must equal the mapped string; characters 0 to 3 are not
			// checked by this method.
			if (strRegCode.Substring(10, 6) == strCheckCode)
				return true;
			return false;
		}

		/// <summary>
		/// 读取文件
		/// </summary>
		/// <returns></returns>
		public APPRECORD ReadRecord()	// 读取配置
		{
			// REGCODE starts empty so that callers get "" rather than null when the file is
			// missing or short.
			APPRECORD recByFile = new APPRECORD();
			recByFile.REGCODE = "";
			try
			{
				// Four lines are read in the same order that WriteRecord writes them: beginner,
				// easy and expert times, then the registration code.
				using (StreamReader srReader = new StreamReader(@"\twins.rec"))	// 只读
				{
					string line;
					if ((line = srReader.ReadLine()) != null)
						recByFile.BEGINERSCORE = Convert.ToInt16(line);
					if ((line = srReader.ReadLine()) != null)
						recByFile.EASYSCORE = Convert.ToInt16(line);
					if ((line = srReader.ReadLine()) != null)
						recByFile.EXPERTSCORE = Convert.ToInt16(line);
					if ((line = srReader.ReadLine()) != null)
						recByFile.REGCODE= line;
				}
			}
			catch { }		// 无记录

			// A zero here means the value was missing, unreadable or stored as 0.
			if (recByFile.BEGINERSCORE == 0)
				recByFile.BEGINERSCORE = 9999;
			if (recByFile.EASYSCORE == 0)
				recByFile.EASYSCORE = 9999;
			if (recByFile.EXPERTSCORE == 0)
				recByFile.EXPERTSCORE = 9999;
			return recByFile;
		}

		/// <summary>
		/// 写文件
		/// </summary>
		/// <param name="AppR"></param>
		public void WriteRecord(APPRECORD AppR)
		{
			try
			{
				// The false argument overwrites the file instead of appending to it.
				using (StreamWriter sw = new StreamWriter(@"\twins.rec", false))
				{
					sw.WriteLine(AppR.BEGINERSCORE);
					sw.WriteLine(AppR.EASYSCORE);
					sw.WriteLine(AppR.EXPERTSCORE);
					sw.WriteLine(AppR.REGCODE);
				}
			}
			catch { }
		}

		/// <summary>
		/// 简单
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnEasy_Click(object sender, System.EventArgs e)
		{
			// Form2 identifies the difficulty by column count (4, 5 or 6) when it saves a best
			// time, so each button must use a different COL.
			AppConf.COL = 5;
			AppConf.ROW = 6;
			Form2 frm = new Form2();
			// ShowDialog blocks until the board closes; only then can the labels below show a time
			// that Form2 lowered.
			frm.ShowDialog();
			frm.Dispose();
			lblBeginer.Text = "入门："+AppRec.BEGINERSCORE;
			lblEasy.Text = "简单："+AppRec.EASYSCORE;
			lblExpert.Text = "挑战："+AppRec.EXPERTSCORE;
		}

		/// <summary>
		/// 入门
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnBeginer_Click(object sender, System.EventArgs e)
		{
			AppConf.COL = 4;
			AppConf.ROW = 5;
			Form2 frm = new Form2();
			frm.ShowDialog();
			frm.Dispose();
			lblBeginer.Text = "入门："+AppRec.BEGINERSCORE;
			lblEasy.Text = "简单："+AppRec.EASYSCORE;
			lblExpert.Text = "挑战："+AppRec.EXPERTSCORE;
		}

		/// <summary>
		/// 专家
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnExpert_Click(object sender, System.EventArgs e)
		{
			AppConf.COL = 6;
			AppConf.ROW = 7;
			
			//验证注册码
			isReg = VerifyReg2(AppRec.REGCODE);
			if(isReg == false)
				AppRec.REGCODE = "";

			Form2 frm = new Form2();
			frm.ShowDialog();
			frm.Dispose();
			lblBeginer.Text = "入门："+AppRec.BEGINERSCORE;
			lblEasy.Text = "简单："+AppRec.EASYSCORE;
			lblExpert.Text = "挑战："+AppRec.EXPERTSCORE;
		}
		private void btnReg_Click(object sender, System.EventArgs e)
		{
			// An accepted code is kept only in AppRec and reaches the file when Form1_Closed calls
			// WriteRecord.
			if (VerifyReg2(txtRegCode.Text))
			{	// 注册码有效
				isReg = true;
				AppRec.REGCODE= txtRegCode.Text;
				MessageBox.Show("注册成功，感谢您的支持！", "找朋友",MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			}
			else
			{
				MessageBox.Show("注册码错误！", "输入注册码",MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				txtRegCode.Focus();
				txtRegCode.SelectAll();
			}
			if (isReg)
			{
				lblVersion.Text = "找朋友 正式版";
				btnReg.Visible = false;
				txtRegCode.Visible = false;
				lbl2.Visible = false;
			}
		}
		private void Form1_Closed(object sender, System.EventArgs e)
		{
			// Times and the code changed during the session are saved here and nowhere else.
			WriteRecord(AppRec);
		}
		private void txtRegCode_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void lblEasy_ParentChanged(object sender, System.EventArgs e)
		{
		
		}

		private void lblBeginer_ParentChanged(object sender, System.EventArgs e)
		{
		
		}

		private void label1_ParentChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
