namespace WikiUploader
{
	partial class UploadForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadForm));
			this.label1 = new System.Windows.Forms.Label();
			this.wikiURL = new System.Windows.Forms.TextBox();
			this.zipFilePath = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.selectZipFile = new System.Windows.Forms.Button();
			this.upload = new System.Windows.Forms.Button();
			this.uploadWorker = new System.ComponentModel.BackgroundWorker();
			this.message = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(133, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "アップロード先@WikiのURL:";
			// 
			// wikiURL
			// 
			this.wikiURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.wikiURL.Location = new System.Drawing.Point(151, 12);
			this.wikiURL.Name = "wikiURL";
			this.wikiURL.Size = new System.Drawing.Size(309, 19);
			this.wikiURL.TabIndex = 1;
			this.wikiURL.TextChanged += new System.EventHandler(this.textChanged);
			// 
			// zipFilePath
			// 
			this.zipFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.zipFilePath.Location = new System.Drawing.Point(151, 37);
			this.zipFilePath.Name = "zipFilePath";
			this.zipFilePath.Size = new System.Drawing.Size(280, 19);
			this.zipFilePath.TabIndex = 3;
			this.zipFilePath.TextChanged += new System.EventHandler(this.textChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(130, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "アップロードするZIPファイル:";
			// 
			// selectZipFile
			// 
			this.selectZipFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.selectZipFile.Location = new System.Drawing.Point(437, 35);
			this.selectZipFile.Name = "selectZipFile";
			this.selectZipFile.Size = new System.Drawing.Size(23, 23);
			this.selectZipFile.TabIndex = 4;
			this.selectZipFile.Text = "...";
			this.selectZipFile.UseVisualStyleBackColor = true;
			this.selectZipFile.Click += new System.EventHandler(this.selectZipFile_Click);
			// 
			// upload
			// 
			this.upload.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.upload.Enabled = false;
			this.upload.Location = new System.Drawing.Point(151, 62);
			this.upload.Name = "upload";
			this.upload.Size = new System.Drawing.Size(90, 23);
			this.upload.TabIndex = 5;
			this.upload.Text = "アップロード(&U)";
			this.upload.UseVisualStyleBackColor = true;
			this.upload.Click += new System.EventHandler(this.upload_Click);
			// 
			// uploadWorker
			// 
			this.uploadWorker.WorkerReportsProgress = true;
			this.uploadWorker.WorkerSupportsCancellation = true;
			this.uploadWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.uploadWorker_DoWork);
			this.uploadWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.uploadWorker_RunWorkerCompleted);
			this.uploadWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.uploadWorker_ProgressChanged);
			// 
			// message
			// 
			this.message.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.message.Location = new System.Drawing.Point(151, 88);
			this.message.Name = "message";
			this.message.Size = new System.Drawing.Size(309, 22);
			this.message.TabIndex = 6;
			this.message.Text = "アップロード先@WikiのURL:";
			this.message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.message.Visible = false;
			// 
			// UploadForm
			// 
			this.AcceptButton = this.upload;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(472, 118);
			this.Controls.Add(this.message);
			this.Controls.Add(this.upload);
			this.Controls.Add(this.selectZipFile);
			this.Controls.Add(this.zipFilePath);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.wikiURL);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadForm";
			this.Text = "@wikiアップローダー";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox wikiURL;
		private System.Windows.Forms.TextBox zipFilePath;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button selectZipFile;
		private System.Windows.Forms.Button upload;
		private System.ComponentModel.BackgroundWorker uploadWorker;
		private System.Windows.Forms.Label message;
	}
}
