/*
 * Runs the main window. It checks the wiki address and zip path, then starts a BackgroundWorker
 * whose DoWork builds a WikiUploader, checks the archive and uploads the pages. While the worker
 * runs, the upload button becomes a stop button and the inputs are locked. Progress strings update
 * the message label. On completion the controls are restored and a ResultForm shows the results
 * file or the error chain.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;

namespace WikiUploader
{
	public partial class UploadForm : Form
	{
		public UploadForm()
		{
			InitializeComponent();
		}

		private delegate string GetTextDelegate(Control c);
		/// <summary>
		/// Worker-thread code reads control text through here. Invoke blocks until the UI thread
		/// returns the value.
		/// </summary>
		private string GetText(Control c)
		{
			if (this.InvokeRequired)
			{
				GetTextDelegate d = new GetTextDelegate(GetText);
				return (string)this.Invoke(d, c);
			}
			else
			{
				return c.Text;
			}
		}

		private delegate void SetTextDelegate(Control c, string text);
		private void SetText(Control c, string text)
		{
			if (this.InvokeRequired)
			{
				SetTextDelegate a = new SetTextDelegate(SetText);
				this.Invoke(a, c, text);
			}
			else
			{
				c.Text = text;
			}
		}

		private delegate void CloseDialogDelegate();
		private void CloseDialog()
		{
			if (this.InvokeRequired)
			{
				CloseDialogDelegate d = new CloseDialogDelegate(CloseDialog);
				this.Invoke(d);
			}
			else
			{
				this.Close();
			}
		}

		private void selectZipFile_Click(object sender, EventArgs e)
		{
			using (FileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "zipファイル(*.zip)|*.zip";
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					this.zipFilePath.Text = dialog.FileName;
				}
			}
		}

		private void upload_Click(object sender, EventArgs e)
		{
			String zipFile = this.zipFilePath.Text.Trim();
			String wikiURL = this.wikiURL.Text.Trim();

			// The trimmed values are written back because DoWork later reads the controls, not
			// these locals.
			this.wikiURL.Text = wikiURL;
			this.zipFilePath.Text = zipFile;

			if (String.IsNullOrEmpty(zipFile))
			{
				MessageBox.Show("ZIPファイルが入力されていません。"
							  , "エグザンプル工房"
							  , MessageBoxButtons.OK
							  , MessageBoxIcon.Warning);
				return;
			}

			if (String.IsNullOrEmpty(wikiURL))
			{
				MessageBox.Show("@wikiURLが入力されていません。"
							  , "エグザンプル工房"
							  , MessageBoxButtons.OK
							  , MessageBoxIcon.Warning);
				return;
			}

			// The host must be www plus a number that starts with 1 to 9, and at least one path
			// character must follow. The WikiUploader constructor applies its own pattern and
			// throws if it fails.
			if (!Regex.IsMatch(wikiURL, @"^http://www[1-9][0-9]*?\.atwiki\.jp/.+"))
			{
				MessageBox.Show("@wikiURLが不正です。"
							  , "エグザンプル工房"
							  , MessageBoxButtons.OK
							  , MessageBoxIcon.Warning);
				return;
			}

			if (!File.Exists(zipFile))
			{
				MessageBox.Show("zipファイルが見つかりません。"
							  , "エグザンプル工房"
							  , MessageBoxButtons.OK
							  , MessageBoxIcon.Warning);
				return;
			}

			// Changes "Upload" button to an "Abort" button.
			this.upload.Text = "中止(&S)";
			this.message.Text = "";
			this.message.Visible = true;
			// Swapping handlers lets one button both start and stop. UploadCompleted reverses the
			// swap, so the two swaps must stay paired or both handlers would fire.
			this.upload.Click -= this.upload_Click;
			this.upload.Click += this.stop_Click;

			// Performs asynchronously upload process.
			this.wikiURL.Enabled = false;
			this.zipFilePath.Enabled = false;
			this.selectZipFile.Enabled = false;
			this.uploadWorker.RunWorkerAsync();
		}

		private void uploadWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// This runs on the worker thread. Any exception thrown here reaches RunWorkerCompleted
			// as e.Error.
			String wiki = this.GetText(this.wikiURL);
			String zipFile = this.GetText(this.zipFilePath);
			WikiUploader uploader = new WikiUploader(this.uploadWorker, zipFile, wiki);

			// 指定されたzipファイルにdownload.logが含まれているかチェック。
			uploader.CheckZipFile();

			// ファイルのアップロード
			e.Result = uploader.Upload();
			// Marks the run as cancelled if stop was pressed, even when Upload returned normally
			// after breaking out.
			e.Cancel = this.uploadWorker.CancellationPending;
		}

		private void uploadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			UploadCompleted(e);
		}

		private delegate void Completed(RunWorkerCompletedEventArgs e);
		/// <summary>
		/// If this is called off the UI thread, the call is re-posted there before any control is
		/// touched.
		/// </summary>
		void UploadCompleted(RunWorkerCompletedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				Completed c = new Completed(UploadCompleted);
				this.Invoke(c, e);
				return;
			}

			// 中断処理
			if (e.Cancelled)
			{
				this.message.Text = "アップロード作業を中断しました。";
			}
			else if (e.Error == null)
			{
				this.message.Text = "アップロード作業が終了しました。";
			}
			else
			{
				this.message.Text = "アップロード作業が失敗しました。";
			}

			// 中断ボタンをアップロードボタンに戻す
			this.upload.Click -= this.stop_Click;
			this.upload.Click += this.upload_Click;
			this.upload.Text = "アップロード(&U)";
			this.wikiURL.Enabled = true;
			this.zipFilePath.Enabled = true;
			this.selectZipFile.Enabled = true;

			// Result is read only on a clean finish, because BackgroundWorker throws when Result
			// is read after an error or a cancellation.
			string resultFile = (e.Error == null && !e.Cancelled) ? (string)e.Result : null;
			using (ResultForm dialog = new ResultForm(resultFile, e.Error))
			{
				dialog.ShowDialog();
			}
		}

		private void stop_Click(object sender, EventArgs e)
		{
			// CancelAsync only sets CancellationPending. WikiUploader polls it between lines and
			// retries, so a stop can lag behind a request or wait that is running.
			this.uploadWorker.CancelAsync();
		}

		private void textChanged(object sender, EventArgs e)
		{
			// This checks the untrimmed text, so input of only spaces enables the button and
			// upload_Click then rejects it.
			if (String.IsNullOrEmpty(this.zipFilePath.Text))
			{
				this.upload.Enabled = false;
				return;
			}

			if (String.IsNullOrEmpty(this.wikiURL.Text))
			{
				this.upload.Enabled = false;
				return;
			}

			this.upload.Enabled = true;
		}

		private void uploadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState == null || e.UserState.GetType() != typeof(String))
			{
				return;
			}

			this.SetText(this.message, (string)e.UserState);
		}
	}
}
