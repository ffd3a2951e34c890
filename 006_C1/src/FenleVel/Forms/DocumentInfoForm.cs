/*
 * Shows a dialog for editing a document's descriptive fields. SetDocumentInfo copies a
 * DocumentInfo into the text boxes and date pickers, and BuildDocumentInfo reads the same controls
 * back into a new DocumentInfo once the user closes the dialog. SupportedFields turns each label
 * and input pair on or off by flag and shows a warning when any field is unsupported. CreateForm
 * builds a custom subclass when one is given and the default type otherwise.
 */
namespace C1.FenleVel.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	[global::System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=true)]
	[C1.FenleVel.Localization.EndUserLocalizeOptions()]
	public class DocumentInfoForm : BaseForm
	{
		/// <summary>
		/// Starts at the enum's zero value, and the controls keep their designer state until the
		/// setter receives a different value.
		/// </summary>
		private DocumentInfoFields	_supportedFields;

		// Required designer variable.
		private System.ComponentModel.Container components = null;
		protected System.Windows.Forms.Button m_btnOk;
		protected System.Windows.Forms.Button m_btnCancel;
		protected System.Windows.Forms.TextBox m_txtTitle;
		protected System.Windows.Forms.TextBox m_txtAuthor;
		protected System.Windows.Forms.TextBox m_txtManager;
		protected System.Windows.Forms.TextBox m_txtOperator;
		protected System.Windows.Forms.TextBox m_txtCompany;
		protected System.Windows.Forms.TextBox m_txtSubject;
		protected System.Windows.Forms.TextBox m_txtComment;
		protected System.Windows.Forms.TextBox m_txtKeywords;
		protected System.Windows.Forms.TextBox m_txtCreator;
		protected System.Windows.Forms.TextBox m_txtProducer;
		protected System.Windows.Forms.DateTimePicker m_dtpCreationTime;
		protected System.Windows.Forms.DateTimePicker m_dtpRevisionTime;
		protected System.Windows.Forms.Label m_lblTitle;
		protected System.Windows.Forms.Label m_lblAuthor;
		protected System.Windows.Forms.Label m_lblManager;
		protected System.Windows.Forms.Label m_lblOperator;
		protected System.Windows.Forms.Label m_lblCreator;
		protected System.Windows.Forms.Label m_lblCompany;
		protected System.Windows.Forms.Label m_lblComment;
		protected System.Windows.Forms.Label m_lblSubject;
		protected System.Windows.Forms.Label m_lblCreationTime;
		protected System.Windows.Forms.Label m_lblRevisionTime;
		protected System.Windows.Forms.Label m_lblKeywords;
		protected System.Windows.Forms.Label m_lblKeywordsHelp;
		protected System.Windows.Forms.Label m_lblProducer;
		protected System.Windows.Forms.Label m_lblUnsupportedFieldsWarn;

		/// <summary>
		/// Localization must run after InitializeComponent, because it works on the controls that
		/// InitializeComponent creates.
		/// </summary>
		public DocumentInfoForm()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			C1.FenleVel.Localization.StringsManager.LocalizeControl(
				typeof(Strings), this, typeof(DocumentInfoForm));
		}

		/// <summary>
		/// documentInfo must not be null. Every field is copied whether or not SupportedFields
		/// enables its control.
		/// </summary>
		public void SetDocumentInfo(DocumentInfo documentInfo)
		{
			m_txtAuthor.Text = documentInfo.Author;
			m_txtComment.Text = documentInfo.Comment;
			m_txtCompany.Text = documentInfo.Company;
			// DateTimePicker.Value throws when the date lies outside the picker's MinDate and
			// MaxDate range. The empty catch swallows that, so the picker keeps whatever value it
			// had before.
			try { m_dtpCreationTime.Value= documentInfo.CreationTime;	} catch {;}
			try { m_dtpRevisionTime.Value = documentInfo.RevisionTime;	} catch {;}
			m_txtCreator.Text = documentInfo.Creator;
			// Keywords travel as one text string, and BuildDocumentInfo turns the text back with
			// SetKeywordsAsText. The help label tells the user to separate keywords with spaces.
			m_txtKeywords.Text = documentInfo.GetKeywordsAsText();

			m_txtManager.Text = documentInfo.Manager;
			m_txtOperator.Text = documentInfo.Operator;
			m_txtProducer.Text = documentInfo.Producer;
			m_txtSubject.Text = documentInfo.Subject;
			m_txtTitle.Text = documentInfo.Title;
		}

		/// <summary>
		/// Returns a new object and leaves the one given to SetDocumentInfo unchanged. Disabled
		/// controls are read as well, so unsupported fields come back with the values that were
		/// loaded.
		/// </summary>
		public DocumentInfo BuildDocumentInfo()
		{
			DocumentInfo	result = new DocumentInfo();

			result.Author		= m_txtAuthor.Text;
			result.Comment	= m_txtComment.Text;
			result.Company	= m_txtCompany.Text;
			// If loading a date was swallowed as out of range, this returns the picker's earlier
			// value, not the document's original date.
			result.CreationTime= m_dtpCreationTime.Value;
			result.RevisionTime= m_dtpRevisionTime.Value;
			result.Creator	= m_txtCreator.Text;
			result.SetKeywordsAsText(m_txtKeywords.Text);

			result.Manager	= m_txtManager.Text;
			result.Operator	= m_txtOperator.Text;
			result.Producer	= m_txtProducer.Text;
			result.Subject	= m_txtSubject.Text;
			result.Title		= m_txtTitle.Text;
			
			return result;
		}

		/// <summary>
		/// customType wins whenever it is non-null. Each type needs a public parameterless
		/// constructor, and the cast throws InvalidCastException if the created object does not
		/// derive from DocumentInfoForm.
		/// </summary>
		public static DocumentInfoForm CreateForm(Type customType, Type defaultType)
		{
			if (customType != null)
			{
				return (DocumentInfoForm) Activator.CreateInstance(customType);
			}
			else
			{
				return (DocumentInfoForm) Activator.CreateInstance(defaultType);
			}
		}

		#region ** Misc

		#region ** options

		public virtual DocumentInfoFields SupportedFields
		{
			get { return _supportedFields; }
			set
			{
				// Setting the current value again returns early and skips the control updates.
				if (_supportedFields == value)
					return;

				_supportedFields = value;
				// Each flag drives a label and its input together. For example, Title | Author
				// enables only those two pairs, disables the other ten, and makes the warning
				// visible.
				m_lblAuthor.Enabled		= (_supportedFields & DocumentInfoFields.Author)			!= 0;
				m_txtAuthor.Enabled  	= (_supportedFields & DocumentInfoFields.Author)			!= 0;
				m_lblComment.Enabled		= (_supportedFields & DocumentInfoFields.Comment)		!= 0;
				m_txtComment.Enabled 	= (_supportedFields & DocumentInfoFields.Comment)		!= 0;
				m_lblCompany.Enabled		= (_supportedFields & DocumentInfoFields.Company)		!= 0;
				m_txtCompany.Enabled 	= (_supportedFields & DocumentInfoFields.Company)		!= 0;
				m_dtpCreationTime.Enabled= (_supportedFields & DocumentInfoFields.CreationTime)		!= 0;
				m_lblCreationTime.Enabled= (_supportedFields & DocumentInfoFields.CreationTime)		!= 0;
				m_lblRevisionTime.Enabled= (_supportedFields & DocumentInfoFields.RevisionTime)		!= 0;
				m_dtpRevisionTime.Enabled= (_supportedFields & DocumentInfoFields.RevisionTime)		!= 0;
				m_lblCreator.Enabled		= (_supportedFields & DocumentInfoFields.Creator)		!= 0;
				m_txtCreator.Enabled 	= (_supportedFields & DocumentInfoFields.Creator)		!= 0;
				m_lblKeywords.Enabled	= (_supportedFields & DocumentInfoFields.Keywords)		!= 0;
				m_txtKeywords.Enabled	= (_supportedFields & DocumentInfoFields.Keywords)		!= 0;
				m_txtManager.Enabled 	= (_supportedFields & DocumentInfoFields.Manager)		!= 0;
				m_lblManager.Enabled		= (_supportedFields & DocumentInfoFields.Manager)		!= 0;
				m_txtOperator.Enabled	= (_supportedFields & DocumentInfoFields.Operator)		!= 0;
				m_lblOperator.Enabled	= (_supportedFields & DocumentInfoFields.Operator)		!= 0;
				m_txtProducer.Enabled	= (_supportedFields & DocumentInfoFields.Producer)		!= 0;
				m_lblProducer.Enabled	= (_supportedFields & DocumentInfoFields.Producer)		!= 0;
				m_txtSubject.Enabled 	= (_supportedFields & DocumentInfoFields.Subject)		!= 0;
				m_lblSubject.Enabled		= (_supportedFields & DocumentInfoFields.Subject)		!= 0;
				m_txtTitle.Enabled	 	= (_supportedFields & DocumentInfoFields.Title)			!= 0;
				m_lblTitle.Enabled		= (_supportedFields & DocumentInfoFields.Title)			!= 0;

				// The warning stays hidden only when the value equals All exactly.
				m_lblUnsupportedFieldsWarn.Visible = (_supportedFields != DocumentInfoFields.All);
			}
		}

		#endregion ** options

		#region ** IDisposable interface

		/// <summary>
		/// Only the components container is released here, and only when disposing is true. The
		/// base class handles the child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion ** IDisposable interface

		#region ** Designer generated code

		/// <summary>
		/// TabIndex runs Title through Keywords as 0 to 11, then OK as 12 and Cancel as 13.
		/// AcceptButton and CancelButton link Enter and Escape to the buttons, which close the
		/// dialog with OK or Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_lblTitle = new System.Windows.Forms.Label();
			this.m_txtTitle = new System.Windows.Forms.TextBox();
			this.m_txtAuthor = new System.Windows.Forms.TextBox();
			this.m_txtManager = new System.Windows.Forms.TextBox();
			this.m_txtOperator = new System.Windows.Forms.TextBox();
			this.m_txtCompany = new System.Windows.Forms.TextBox();
			this.m_txtSubject = new System.Windows.Forms.TextBox();
			this.m_txtComment = new System.Windows.Forms.TextBox();
			this.m_dtpCreationTime = new System.Windows.Forms.DateTimePicker();
			this.m_dtpRevisionTime = new System.Windows.Forms.DateTimePicker();
			this.m_txtKeywords = new System.Windows.Forms.TextBox();
			this.m_btnOk = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_lblAuthor = new System.Windows.Forms.Label();
			this.m_lblManager = new System.Windows.Forms.Label();
			this.m_lblOperator = new System.Windows.Forms.Label();
			this.m_lblCreator = new System.Windows.Forms.Label();
			this.m_lblCompany = new System.Windows.Forms.Label();
			this.m_lblComment = new System.Windows.Forms.Label();
			this.m_lblSubject = new System.Windows.Forms.Label();
			this.m_lblCreationTime = new System.Windows.Forms.Label();
			this.m_lblRevisionTime = new System.Windows.Forms.Label();
			this.m_lblKeywords = new System.Windows.Forms.Label();
			this.m_lblKeywordsHelp = new System.Windows.Forms.Label();
			this.m_txtCreator = new System.Windows.Forms.TextBox();
			this.m_txtProducer = new System.Windows.Forms.TextBox();
			this.m_lblProducer = new System.Windows.Forms.Label();
			this.m_lblUnsupportedFieldsWarn = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_lblTitle
			// 
			this.m_lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.m_lblTitle.Location = new System.Drawing.Point(8, 10);
			this.m_lblTitle.Name = "m_lblTitle";
			this.m_lblTitle.Size = new System.Drawing.Size(104, 16);
			this.m_lblTitle.TabIndex = 14;
			this.m_lblTitle.Text = "Title:";
			this.m_lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_txtTitle
			// 
			this.m_txtTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtTitle.Location = new System.Drawing.Point(115, 8);
			this.m_txtTitle.Name = "m_txtTitle";
			this.m_txtTitle.Size = new System.Drawing.Size(400, 20);
			this.m_txtTitle.TabIndex = 0;
			// 
			// m_txtAuthor
			// 
			this.m_txtAuthor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtAuthor.Location = new System.Drawing.Point(115, 32);
			this.m_txtAuthor.Name = "m_txtAuthor";
			this.m_txtAuthor.Size = new System.Drawing.Size(400, 20);
			this.m_txtAuthor.TabIndex = 1;
			// 
			// m_txtManager
			// 
			this.m_txtManager.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtManager.Location = new System.Drawing.Point(115, 56);
			this.m_txtManager.Name = "m_txtManager";
			this.m_txtManager.Size = new System.Drawing.Size(400, 20);
			this.m_txtManager.TabIndex = 2;
			// 
			// m_txtOperator
			// 
			this.m_txtOperator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtOperator.Location = new System.Drawing.Point(115, 80);
			this.m_txtOperator.Name = "m_txtOperator";
			this.m_txtOperator.Size = new System.Drawing.Size(400, 20);
			this.m_txtOperator.TabIndex = 3;
			// 
			// m_txtCompany
			// 
			this.m_txtCompany.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtCompany.Location = new System.Drawing.Point(115, 104);
			this.m_txtCompany.Name = "m_txtCompany";
			this.m_txtCompany.Size = new System.Drawing.Size(400, 20);
			this.m_txtCompany.TabIndex = 4;
			// 
			// m_txtSubject
			// 
			this.m_txtSubject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtSubject.Location = new System.Drawing.Point(115, 128);
			this.m_txtSubject.Name = "m_txtSubject";
			this.m_txtSubject.Size = new System.Drawing.Size(400, 20);
			this.m_txtSubject.TabIndex = 5;
			// 
			// m_txtComment
			// 
			this.m_txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtComment.Location = new System.Drawing.Point(115, 152);
			this.m_txtComment.Name = "m_txtComment";
			this.m_txtComment.Size = new System.Drawing.Size(400, 20);
			this.m_txtComment.TabIndex = 6;
			// 
			// m_dtpCreationTime
			// 
			this.m_dtpCreationTime.Location = new System.Drawing.Point(115, 224);
			this.m_dtpCreationTime.Name = "m_dtpCreationTime";
			this.m_dtpCreationTime.Size = new System.Drawing.Size(197, 20);
			this.m_dtpCreationTime.TabIndex = 9;
			// 
			// m_dtpRevisionTime
			// 
			this.m_dtpRevisionTime.Location = new System.Drawing.Point(115, 248);
			this.m_dtpRevisionTime.Name = "m_dtpRevisionTime";
			this.m_dtpRevisionTime.Size = new System.Drawing.Size(197, 20);
			this.m_dtpRevisionTime.TabIndex = 10;
			// 
			// m_txtKeywords
			// 
			this.m_txtKeywords.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_txtKeywords.Location = new System.Drawing.Point(115, 272);
			this.m_txtKeywords.Multiline = true;
			this.m_txtKeywords.Name = "m_txtKeywords";
			this.m_txtKeywords.Size = new System.Drawing.Size(400, 56);
			this.m_txtKeywords.TabIndex = 11;
			// 
			// m_btnOk
			// 
			this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnOk.Location = new System.Drawing.Point(360, 360);
			this.m_btnOk.Name = "m_btnOk";
			this.m_btnOk.Size = new System.Drawing.Size(75, 23);
			this.m_btnOk.TabIndex = 12;
			this.m_btnOk.Text = "OK";
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnCancel.Location = new System.Drawing.Point(440, 360);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.m_btnCancel.TabIndex = 13;
			this.m_btnCancel.Text = "Cancel";
			// 
			// m_lblAuthor
			// 
			this.m_lblAuthor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.m_lblAuthor.Location = new System.Drawing.Point(8, 32);
			this.m_lblAuthor.Name = "m_lblAuthor";
			this.m_lblAuthor.Size = new System.Drawing.Size(104, 16);
			this.m_lblAuthor.TabIndex = 15;
			this.m_lblAuthor.Text = "Author:";
			this.m_lblAuthor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblManager
			// 
			this.m_lblManager.Location = new System.Drawing.Point(8, 56);
			this.m_lblManager.Name = "m_lblManager";
			this.m_lblManager.Size = new System.Drawing.Size(104, 16);
			this.m_lblManager.TabIndex = 16;
			this.m_lblManager.Text = "Manager:";
			this.m_lblManager.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblOperator
			// 
			this.m_lblOperator.Location = new System.Drawing.Point(8, 80);
			this.m_lblOperator.Name = "m_lblOperator";
			this.m_lblOperator.Size = new System.Drawing.Size(104, 16);
			this.m_lblOperator.TabIndex = 17;
			this.m_lblOperator.Text = "Operator:";
			this.m_lblOperator.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblCreator
			// 
			this.m_lblCreator.Location = new System.Drawing.Point(8, 176);
			this.m_lblCreator.Name = "m_lblCreator";
			this.m_lblCreator.Size = new System.Drawing.Size(104, 16);
			this.m_lblCreator.TabIndex = 21;
			this.m_lblCreator.Text = "Creator:";
			this.m_lblCreator.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblCompany
			// 
			this.m_lblCompany.Location = new System.Drawing.Point(8, 104);
			this.m_lblCompany.Name = "m_lblCompany";
			this.m_lblCompany.Size = new System.Drawing.Size(104, 16);
			this.m_lblCompany.TabIndex = 18;
			this.m_lblCompany.Text = "Company:";
			this.m_lblCompany.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblComment
			// 
			this.m_lblComment.Location = new System.Drawing.Point(8, 152);
			this.m_lblComment.Name = "m_lblComment";
			this.m_lblComment.Size = new System.Drawing.Size(104, 16);
			this.m_lblComment.TabIndex = 20;
			this.m_lblComment.Text = "Comment:";
			this.m_lblComment.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblSubject
			// 
			this.m_lblSubject.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.m_lblSubject.Location = new System.Drawing.Point(8, 128);
			this.m_lblSubject.Name = "m_lblSubject";
			this.m_lblSubject.Size = new System.Drawing.Size(104, 16);
			this.m_lblSubject.TabIndex = 19;
			this.m_lblSubject.Text = "Subject:";
			this.m_lblSubject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblCreationTime
			// 
			this.m_lblCreationTime.Location = new System.Drawing.Point(8, 224);
			this.m_lblCreationTime.Name = "m_lblCreationTime";
			this.m_lblCreationTime.Size = new System.Drawing.Size(104, 16);
			this.m_lblCreationTime.TabIndex = 23;
			this.m_lblCreationTime.Text = "Creation time:";
			this.m_lblCreationTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblRevisionTime
			// 
			this.m_lblRevisionTime.Location = new System.Drawing.Point(8, 248);
			this.m_lblRevisionTime.Name = "m_lblRevisionTime";
			this.m_lblRevisionTime.Size = new System.Drawing.Size(104, 16);
			this.m_lblRevisionTime.TabIndex = 24;
			this.m_lblRevisionTime.Text = "Revision time:";
			this.m_lblRevisionTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblKeywords
			// 
			this.m_lblKeywords.Location = new System.Drawing.Point(8, 272);
			this.m_lblKeywords.Name = "m_lblKeywords";
			this.m_lblKeywords.Size = new System.Drawing.Size(104, 16);
			this.m_lblKeywords.TabIndex = 25;
			this.m_lblKeywords.Text = "Keywords:";
			this.m_lblKeywords.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblKeywordsHelp
			// 
			this.m_lblKeywordsHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_lblKeywordsHelp.Location = new System.Drawing.Point(115, 328);
			this.m_lblKeywordsHelp.Name = "m_lblKeywordsHelp";
			this.m_lblKeywordsHelp.Size = new System.Drawing.Size(400, 16);
			this.m_lblKeywordsHelp.TabIndex = 27;
			this.m_lblKeywordsHelp.Text = "Keywords must be delimited by spaces.";
			this.m_lblKeywordsHelp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_txtCreator
			// 
			this.m_txtCreator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtCreator.Location = new System.Drawing.Point(115, 176);
			this.m_txtCreator.Name = "m_txtCreator";
			this.m_txtCreator.Size = new System.Drawing.Size(400, 20);
			this.m_txtCreator.TabIndex = 7;
			// 
			// m_txtProducer
			// 
			this.m_txtProducer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_txtProducer.Location = new System.Drawing.Point(115, 200);
			this.m_txtProducer.Name = "m_txtProducer";
			this.m_txtProducer.Size = new System.Drawing.Size(400, 20);
			this.m_txtProducer.TabIndex = 8;
			// 
			// m_lblProducer
			// 
			this.m_lblProducer.Location = new System.Drawing.Point(8, 200);
			this.m_lblProducer.Name = "m_lblProducer";
			this.m_lblProducer.Size = new System.Drawing.Size(104, 16);
			this.m_lblProducer.TabIndex = 22;
			this.m_lblProducer.Text = "Producer:";
			this.m_lblProducer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_lblUnsupportedFieldsWarn
			// 
			this.m_lblUnsupportedFieldsWarn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_lblUnsupportedFieldsWarn.BackColor = System.Drawing.SystemColors.Info;
			this.m_lblUnsupportedFieldsWarn.ForeColor = System.Drawing.SystemColors.InfoText;
			this.m_lblUnsupportedFieldsWarn.Location = new System.Drawing.Point(8, 360);
			this.m_lblUnsupportedFieldsWarn.Name = "m_lblUnsupportedFieldsWarn";
			this.m_lblUnsupportedFieldsWarn.Size = new System.Drawing.Size(288, 16);
			this.m_lblUnsupportedFieldsWarn.TabIndex = 26;
			this.m_lblUnsupportedFieldsWarn.Text = "Fields unsupported by the target format are disabled.";
			this.m_lblUnsupportedFieldsWarn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// DocumentInfoForm
			// 
			this.AcceptButton = this.m_btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(520, 389);
			this.Controls.Add(this.m_lblUnsupportedFieldsWarn);
			this.Controls.Add(this.m_lblProducer);
			this.Controls.Add(this.m_txtProducer);
			this.Controls.Add(this.m_txtCreator);
			this.Controls.Add(this.m_lblKeywordsHelp);
			this.Controls.Add(this.m_lblKeywords);
			this.Controls.Add(this.m_lblRevisionTime);
			this.Controls.Add(this.m_lblCreationTime);
			this.Controls.Add(this.m_lblSubject);
			this.Controls.Add(this.m_lblComment);
			this.Controls.Add(this.m_lblCompany);
			this.Controls.Add(this.m_lblCreator);
			this.Controls.Add(this.m_lblOperator);
			this.Controls.Add(this.m_lblManager);
			this.Controls.Add(this.m_lblAuthor);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOk);
			this.Controls.Add(this.m_txtKeywords);
			this.Controls.Add(this.m_dtpRevisionTime);
			this.Controls.Add(this.m_dtpCreationTime);
			this.Controls.Add(this.m_txtComment);
			this.Controls.Add(this.m_txtSubject);
			this.Controls.Add(this.m_txtCompany);
			this.Controls.Add(this.m_txtOperator);
			this.Controls.Add(this.m_txtManager);
			this.Controls.Add(this.m_txtAuthor);
			this.Controls.Add(this.m_txtTitle);
			this.Controls.Add(this.m_lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DocumentInfoForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Document Information";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion ** Designer generated code

		#endregion ** Misc
	}
}
