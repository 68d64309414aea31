/*
 * Moves pages from an extracted backup archive onto a wiki through its web forms. The caller must
 * run CheckZipFile first, which extracts the zip into a fresh temporary folder and sets the
 * download.log path. Upload then reads that log. For each entry it gets a session id from the
 * new-page form, requests the edit page, parses it with MSHTML and POSTs the stored page text. The
 * WebClient, temp folder and log path are shared across these steps. The file and network steps
 * retry in loops, and most of these loops poll CancellationPending.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Collections.Specialized;
using mshtml;
using ICSharpCode.SharpZipLib.Zip;
using System.Web;

namespace WikiUploader
{
	public class WikiUploader
	{
		BackgroundWorker worker;
		string zipFilePath;
		string wikiURL;
		WebClient client;
		string tempFolder = Path.GetTempPath();
		string logFilePath = "";
		Encoding utf8 = Encoding.GetEncoding("UTF-8");

		public WikiUploader(BackgroundWorker worker, string zipFile, string wikiURL)
		{
			this.worker = worker;
			this.zipFilePath = zipFile;

			// @wikiトップページのURLチェック
			Match match = Regex.Match(wikiURL, @"(?<wiki>^http://www[1-9][0-9]*?\.atwiki\.jp/[^/]+)");
			// The capture stops after the first path segment. A path of /abc/pages/3.html keeps
			// only /abc and then gets a trailing slash, so appending new reaches the new-page
			// form.
			if (!match.Success)
			{
				throw new InvalidProgramException("入力された@wikiURLは不正です。");
			}

			this.wikiURL = match.Groups["wiki"].Value;
			if (!this.wikiURL.EndsWith("/"))
			{
				this.wikiURL += "/";
			}

			this.client = new WebClient();
			this.client.Encoding = Encoding.GetEncoding("UTF-8");
		}

		/// <summary>
		/// Deletes the folder only when it is a subfolder of the temp path, never the temp path
		/// itself. Any delete failure is ignored.
		/// </summary>
		~WikiUploader()
		{
			if (this.client != null)
			{
				this.client.Dispose();
				this.client = null;
			}

			// tempFolderを削除
			if (!String.IsNullOrEmpty(tempFolder)
			 && String.Compare(this.tempFolder, Path.GetTempPath(), true) != 0
			 && this.tempFolder.StartsWith(Path.GetTempPath()))
			 {
			 	try
			 	{
			 		Directory.Delete(this.tempFolder, true);
			 	}
			 	catch
			 	{
			 	}
			 }
		}

		/// <summary>
		/// ZIPファイルを一時フォルダに展開し、
		/// download.logが含まれているか確認する
		/// </summary>
		public void CheckZipFile()
		{
			// 指定されたzipファイルが存在するかチェック
			if (!File.Exists(this.zipFilePath))
			{
				throw new IOException("指定されたZIPファイルが見つかりません。"
				 + (String.IsNullOrEmpty(this.zipFilePath) ? "" : Environment.NewLine + this.zipFilePath));
			}

			// Tries up to 20 GUID names, stopping at the first one that does not exist.
			// Path.GetTempPath ends with a separator, so each name is a direct child of the temp
			// folder.
			int count = 20;
			while (count-- > 0)
			{
				string tempFolder = this.tempFolder + Guid.NewGuid().ToString("N");
				// まずは一時フォルダを作成
				if (!Directory.Exists(tempFolder))
				{
					Directory.CreateDirectory(tempFolder);
					this.tempFolder = tempFolder;
					break;
				}
			}

			// 展開メソッド
			FastZip fastZip = new FastZip();
			fastZip.CreateEmptyDirectories = true;
			fastZip.ExtractZip(zipFilePath, this.tempFolder, "");

			// 引越し先のファイル名一覧を取得
			this.logFilePath = this.tempFolder + "\\download.log";
			// download.log must be at the archive root. Without it Upload has nothing to read.
			if (!File.Exists(this.logFilePath))
			{
				throw new IOException("指定されたZIPファイル内に@wiki情報が見つかりませんでした。"
				 + (String.IsNullOrEmpty(zipFilePath) ? "" : Environment.NewLine + zipFilePath));
			}
		}

		public string Upload()
		{
			string resultFilePath = "";
			// Results go to result.log in the extraction folder. The chosen path is returned for
			// ResultForm to read.
			using (StreamWriter resultWriter = this.GetStreamWriter(this.tempFolder + "\\", "result", ".log", out resultFilePath))
			{
				using (StreamReader reader = GetStreamReader(this.logFilePath))
				{
					while (!reader.EndOfStream)
					{
						if (this.worker.CancellationPending)
						{
							break;
						}

						try
						{
							// 入力の為のデータ作成
							string line = reader.ReadLine().Trim();
							if (String.IsNullOrEmpty(line))
							{
								continue;
							}

							// Column 1 is copied to the results, column 2 is the target page name,
							// and column 3 is the page file's path relative to the extraction
							// folder.
							string[] columns = line.Split('\t');

							// 列数がおかしい場合はパスする
							if (columns.Length < 5)
							{
								continue;
							}

							// バックアップしていたデータを利用
							string filedata = "";

							// GetFullPath resolves any .. segments, so entries that land outside
							// the extraction folder are skipped. The trailing separator stops a
							// sibling folder with the same prefix from passing.
							string baseFolder = Path.GetFullPath(this.tempFolder + "\\");
							string pureFile = Path.GetFullPath(this.tempFolder + "\\" + columns[3]);
							if (!pureFile.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
							{
								continue;
							}

							if (!File.Exists(pureFile))
							{
								continue;
							}

							using (StreamReader file = GetStreamReader(pureFile))
							{
								// オリジナルファイルを開いておく
								if (file == null)
								{
									continue;
								}

								filedata = file.ReadToEnd();
							}

							if (String.IsNullOrEmpty(filedata))
							{
								continue;
							}

							// 新規ページに置かれているページ名(入力項目内のURLエンコードに使用)
							string newpageName = columns[2];
							if (String.IsNullOrEmpty(newpageName))
							{
								continue;
							}

							this.worker.ReportProgress(0, "『" + newpageName + "』を引越してます。");

							// 引越し先の新規ページを引越しておく
							string editPageURL = this.CreateNewPage(newpageName);
							string dataFile = "";
							// An empty edit page means the session or the form could not be
							// fetched, and the entry is logged as failed.
							if (!String.IsNullOrEmpty(editPageURL))
							{
								dataFile = this.UploadDataFile(editPageURL, filedata);
							}

							// ファイルの引越し結果ログ書き込みリソース作成
							if (String.IsNullOrEmpty(dataFile))
							{
								resultWriter.WriteLine(columns[1] + "\t" + columns[2] + "\t" + " 失敗");
							}
							else
							{
								resultWriter.WriteLine(columns[1] + "\t" + columns[2] + "\t" + dataFile);
							}

							// Flushing after each entry keeps the log complete up to the last page
							// handled if the run stalls or is stopped.
							resultWriter.Flush();
						}
						catch
						{
							// An exception in one entry costs a 5 s pause, then the loop moves to
							// the next line.
							if (this.worker.CancellationPending)
							{
								break;
							}

							// なんだかエラーが起きてる場合は5秒待って次へ行く。
							Thread.Sleep(5000);
						}
					}
				}
			}

			return resultFilePath;
		}

		/// <summary>
		/// First gets a session id and form action, then requests that action with the page name
		/// and cmd=new. The returned HTML is the edit page, or an empty string on failure.
		/// </summary>
		private string CreateNewPage(string pageTitle)
		{
			// 新規作成ページの取得
			string action;
			string sessionID = this.GetPHPSESSID(out action);
			if (String.IsNullOrEmpty(sessionID) || String.IsNullOrEmpty(action))
			{
				return "";
			}

			NameValueCollection nvc = new NameValueCollection();
			// The QueryString stays on the shared client; GetPHPSESSID clears it before the next page.
			nvc.Add("newpage", HttpUtility.UrlEncode(pageTitle, this.utf8));
			nvc.Add("wysiwyg", "0");
			nvc.Add("PHPSESSID", sessionID);
			nvc.Add("cmd", "new");
			this.client.QueryString = nvc;

			// 新規ページにアクセスして編集用のページアドレスを取得
			return this.DownloadString(action);
		}

		/// <summary>
		/// count runs from 0 to 20, giving 21 attempts: result.log first, then result1.log up to
		/// result20.log, with 500 ms after each failure. Returns null on cancellation or when all
		/// attempts fail.
		/// </summary>
		private StreamWriter GetStreamWriter(string folderName, string fileTitle, string extension, out string filePath)
		{
			int count = -1;

			filePath = "";

			while (count++ < 20)
			{
				try
				{
					if (count == 0)
					{
						filePath = folderName + fileTitle + extension;
					}
					else
					{
						filePath = folderName + fileTitle + count.ToString() + extension;
					}

					return new StreamWriter(filePath);
				}
				catch
				{
					if (this.worker.CancellationPending)
					{
						return null;
					}

					// 書き込みチャンスが来るまで気長に待つ
					Thread.Sleep(500);
				}
			}

			return null;
		}

		/// <summary>
		/// データファイルアップロード
		/// 編集ページのフォームにページ内容をPOSTする
		/// </summary>
		/// <param name="editPage">編集ページのHTML</param>
		/// <param name="dataFileText">データのファイル</param>
		/// <returns>成功時は作成したページのパス、失敗時は空文字列</returns>
		private string UploadDataFile(string editPage, string dataFileText)
		{
			HTMLFormElementClass form = this.GetForm(editPage);
			if (form == null)
			{
				return "";
			}

			// 入力用要素の取得
			string seed;
			string pageName;
			this.GetSeedAndPageName(form, out seed, out pageName);
			if(String.IsNullOrEmpty(seed) || String.IsNullOrEmpty(pageName))
			{
				return "";
			}

			// 送信入力を準備
			// Every value is UTF-8 URL-encoded, so the body is pure ASCII and ContentLength equals
			// its byte count.
			byte[] data
				= Encoding.ASCII.GetBytes("pagename=" + HttpUtility.UrlEncode(pageName, this.utf8)
								+ "&seed=" + HttpUtility.UrlEncode(seed, this.utf8)
								+ "&source=" + HttpUtility.UrlEncode(dataFileText, this.utf8)
								+ "&xmlrpcping=on&tags");
			string action = form.action;

			// Up to 20 POSTs, with 500 ms before each and 10 s after each failure, so a page that
			// keeps failing takes about 210 s.
			int count = 20;
			while (count-- > 0)
			{
				if (this.worker.CancellationPending)
				{
					return "";
				}

				// 残りの猶予が少なくなるとpostに失敗するなど終省タイミングがあるかもしれないので、
				// 0.5秒ほど時間を空けておく
				Thread.Sleep(500);

				try
				{
					WebRequest request = HttpWebRequest.Create(action);
					request.Method = "POST";
					request.ContentType = "application/x-www-form-urlencoded";
					request.ContentLength = data.Length;

					// 書き込んで送信する
					using (Stream poststream = request.GetRequestStream())
					{
						poststream.Write(data, 0, data.Length);
					}

					// 送信が成功したかどうか確認
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					{
						// Statuses 200 to 206 count as success. Error statuses throw and are
						// swallowed below, then retried. ResponseUri reflects any redirect that
						// was followed.
						if (response.StatusCode == HttpStatusCode.OK
						 || response.StatusCode == HttpStatusCode.Created
						 || response.StatusCode == HttpStatusCode.Accepted
						 || response.StatusCode == HttpStatusCode.NonAuthoritativeInformation
						 || response.StatusCode == HttpStatusCode.NoContent
						 || response.StatusCode == HttpStatusCode.ResetContent
						 || response.StatusCode == HttpStatusCode.PartialContent)
						{
							// 成功したら作成したページのアドレスの末尾をお返しする
							return response.ResponseUri.AbsolutePath;
						}
					}
				}
				catch
				{
				}

				if (this.worker.CancellationPending)
				{
					return "";
				}

				// 10秒ほど開けてもう一回挑戦する
				Thread.Sleep(10000);
			}

			return "";
		}

		/// <summary>
		/// Uses the same retry shape as ResultForm's reader, but gives up with null once stop is
		/// pressed.
		/// </summary>
		private StreamReader GetStreamReader(string dataFilePath)
		{
			int count = 20;
			while (count-- > 0)
			{
				try
				{
					System.Threading.Thread.Sleep(100);
					return new StreamReader(dataFilePath);
				}
				catch (IOException)
				{
					if (this.worker.CancellationPending)
					{
						return null;
					}

					System.Threading.Thread.Sleep(1000);
				}
			}

			return null;
		}

		/// <summary>
		/// Each GET sends the client's current QueryString. An empty return on cancellation or
		/// after 20 failures is treated by callers as failure.
		/// </summary>
		private string DownloadString(string url)
		{
			int count = 20;
			while (count-- > 0)
			{
				try
				{
					System.Threading.Thread.Sleep(100);

					return this.client.DownloadString(url);
				}
				catch (Exception)
				{
					if (this.worker.CancellationPending)
					{
						return "";
					}

					System.Threading.Thread.Sleep(10000);
				}
			}

			return "";
		}

		private void GetSeedAndPageName(HTMLFormElementClass form, out string seed, out string pagename)
		{
			pagename = "";
			seed = "";
			// Names match case-insensitively. If a name repeats, the last value wins, and a
			// missing field stays empty.
			foreach (HTMLInputElementClass input in form.getElementsByTagName("input"))
			{
				if (String.Compare(input.name, "pagename", true) == 0)
				{
					pagename = input.value;
				}
				else if (String.Compare(input.name, "seed", true) == 0)
				{
					seed = input.value;
				}
			}
		}

		private HTMLFormElementClass GetForm(string html)
		{
			if (String.IsNullOrEmpty(html)) 
			{
				return null;
			}

			HTMLDocument document = new HTMLDocumentClass();
			IHTMLDocument2 d2 = (IHTMLDocument2)document;
			d2.write(new object[] { html });
			if (document.body == null)
			{
				return null;
			}

			return document.getElementById("edit_form") as HTMLFormElementClass;
		}

		private string GetPHPSESSID(out string action)
		{
			action = "";

			// Clears the parameters CreateNewPage left on the client.
			this.client.QueryString = new NameValueCollection();
			string page_addnew = this.DownloadString(this.wikiURL + "new");
			if (String.IsNullOrEmpty(page_addnew))
			{
				return "";
			}

			HTMLDocument document = new HTMLDocumentClass();
			IHTMLDocument2 d2 = (IHTMLDocument2)document;
			d2.write(new object[] { page_addnew });
			if (document.body == null)
			{
				return "";
			}

			// The first input named PHPSESSID supplies the session value and, through its owning
			// form, the action URL.
			foreach (HTMLInputElementClass input in document.getElementsByTagName("input"))
			{
				if (String.Compare(input.name, "PHPSESSID", true) == 0)
				{
					action = input.form.action;
					return input.value;
				}
			}

			return "";
		}
	}
}
