// Stand-in for the teach pendant's UI library (DRAVEVIO.Robotics.Tps.Windows.Forms), which can't
// be had here: the members that this program calls, over System.Windows.Forms.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
	/// <summary>
	/// Base of the pendant's controls.
	/// </summary>
	public class TpsControl : UserControl
	{
	}

	/// <summary>
	/// A view the size of the pendant's screen: MainPanel above, the Close item at the bottom.
	/// The view's menu is the Form's own Menu.
	/// </summary>
	public class GTPUMasterDialog : Form
	{
		private Panel _mainPanel = new Panel();
		private Button _btnCancelItem = new Button();

		public GTPUMasterDialog()
		{
			ClientSize = new Size(640, 365);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			_mainPanel.Bounds = new Rectangle(0, 0, 640, 325);
			_btnCancelItem.Bounds = new Rectangle(540, 330, 95, 30);
			_btnCancelItem.Enabled = false;
			_btnCancelItem.Click += new EventHandler(CancelItem_Click);
			Controls.Add(_mainPanel);
			Controls.Add(_btnCancelItem);
		}

		public Panel MainPanel
		{
			get { return _mainPanel; }
		}

		/// <summary>
		/// The Close item: pressing it closes the view.
		/// </summary>
		public Button CancelItem
		{
			get { return _btnCancelItem; }
		}

		public bool CancelItemEnabled
		{
			get { return _btnCancelItem.Enabled; }
			set { _btnCancelItem.Enabled = value; }
		}

		private void CancelItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The menu bar, set after construction, takes its height from the client area: it is given back.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			ClientSize = new Size(640, 365);
			base.OnLoad(e);
		}
	}

	/// <summary>
	/// The pendant's message box. It is not modal: Show returns at once, and the callback, when
	/// there is one, is called when the box closes.
	/// </summary>
	public class GTPUMessageBox : Form
	{
		private EventHandler _callback;

		public static void Show(Control parent, EventHandler callback, string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			GTPUMessageBox box = new GTPUMessageBox();
			box._callback = callback;
			box.Text = caption;
			box.ClientSize = new Size(360, 140);
			box.FormBorderStyle = FormBorderStyle.FixedDialog;
			box.StartPosition = FormStartPosition.CenterParent;

			PictureBox picIcon = new PictureBox();
			picIcon.Bounds = new Rectangle(10, 10, 32, 32);
			if (icon == MessageBoxIcon.Error)
				picIcon.Image = SystemIcons.Error.ToBitmap();
			else if (icon == MessageBoxIcon.Warning)
				picIcon.Image = SystemIcons.Warning.ToBitmap();
			box.Controls.Add(picIcon);

			Label lblText = new Label();
			lblText.Bounds = new Rectangle(50, 10, 300, 80);
			lblText.Text = text;
			box.Controls.Add(lblText);

			// Every call in this program asks for the OK button alone.
			Button btnOk = new Button();
			btnOk.Bounds = new Rectangle(270, 100, 80, 30);
			btnOk.Text = "OK";
			btnOk.Click += new EventHandler(box.Button_Click);
			box.Controls.Add(btnOk);

			box.Owner = parent.FindForm();
			box.Show();
		}

		private void Button_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (_callback != null)
				_callback(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The pendant's bold fonts.
	/// </summary>
	public class TpsFont
	{
		public static readonly Font Font10b = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);
		public static readonly Font Font12b = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
	}

	/// <summary>
	/// Digit keys 0 to 9 and a backspace key that type into the Target text box.
	/// </summary>
	public class NumPad : UserControl
	{
		private static readonly string[] _astrKeys = {"7", "8", "9", "4", "5", "6", "1", "2", "3", "0", "<-"};

		public NumPad()
		{
			for (int i = 0; i < _astrKeys.Length; i++)
			{
				System.Windows.Forms.Button btnKey = new System.Windows.Forms.Button();
				btnKey.Bounds = new Rectangle(65 * (i % 3), 50 * (i / 3), 60, 45);
				btnKey.Text = _astrKeys[i];
				btnKey.Font = TpsFont.Font12b;
				btnKey.Click += new EventHandler(Key_Click);
				Controls.Add(btnKey);
			}
		}

		public TextBox Target { get; set; }

		private void Key_Click(object sender, EventArgs e)
		{
			if (Target == null)
				return;
			// A key types as on a keyboard: over the selection, else at the caret.
			string strKey = ((Control)sender).Text;
			if (strKey == "<-" && Target.SelectionLength == 0 && Target.SelectionStart > 0)
				Target.Select(Target.SelectionStart - 1, 1);
			Target.SelectedText = strKey == "<-" ? string.Empty : strKey;
		}
	}

	public class Button : System.Windows.Forms.Button
	{
	}

	public class ColumnHeader : System.Windows.Forms.ColumnHeader
	{
	}

	public class MainMenu : System.Windows.Forms.MainMenu
	{
	}

	public class MenuItem : System.Windows.Forms.MenuItem
	{
		public MenuItem(string text) : base(text)
		{
		}
	}

	/// <summary>
	/// A drop-down list.
	/// </summary>
	public class ComboBox : System.Windows.Forms.ComboBox
	{
		public ComboBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
		}
	}

	public class GroupBox : System.Windows.Forms.GroupBox
	{
		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}
	}

	/// <summary>
	/// A list item that can be disabled: it is then drawn grey and not activated.
	/// </summary>
	public class ListViewItem : System.Windows.Forms.ListViewItem
	{
		private bool _bEnabled = true;

		public ListViewItem()
		{
		}

		public ListViewItem(string text) : base(text)
		{
		}

		public bool Enabled
		{
			get { return _bEnabled; }
			set
			{
				_bEnabled = value;
				ForeColor = value ? SystemColors.WindowText : SystemColors.GrayText;
			}
		}
	}

	/// <summary>
	/// The items of a ListView, typed to the pendant's ListViewItem.
	/// </summary>
	public class ListViewItemCollection : IEnumerable
	{
		private System.Windows.Forms.ListView.ListViewItemCollection _items;

		internal ListViewItemCollection(System.Windows.Forms.ListView.ListViewItemCollection items)
		{
			_items = items;
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public ListViewItem this[int index]
		{
			get { return (ListViewItem)_items[index]; }
		}

		public void Add(ListViewItem item)
		{
			_items.Add(item);
		}

		public void Clear()
		{
			_items.Clear();
		}

		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	/// <summary>
	/// The pendant's list: one tap on an enabled item activates it.
	/// </summary>
	public class ListView : System.Windows.Forms.ListView
	{
		private Forms.ListViewItemCollection _items;
		private ImageList _imgSmall;
		private int _iItemHeigth;

		public ListView()
		{
			_items = new Forms.ListViewItemCollection(base.Items);
			Activation = ItemActivation.OneClick;
			FullRowSelect = true;
		}

		public new Forms.ListViewItemCollection Items
		{
			get { return _items; }
		}

		public ListViewItem SelectedItem
		{
			get { return SelectedItems.Count > 0 ? (ListViewItem)SelectedItems[0] : null; }
		}

		/// <summary>
		/// The index of the selected item, -1 when none is.
		/// </summary>
		public int SelectedIndex
		{
			get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
			set
			{
				SelectedIndices.Clear();
				if (value >= 0)
					base.Items[value].Selected = true;
			}
		}

		/// <summary>
		/// The rows' height.
		/// </summary>
		public int ItemHeigth
		{
			get { return _iItemHeigth; }
			set
			{
				_iItemHeigth = value;
				SmallImageList = _imgSmall;
			}
		}

		/// <summary>
		/// The items' icons. WinForms takes a list's row height from its small images, so the
		/// list shows each icon centred in an image ItemHeigth tall.
		/// </summary>
		public new ImageList SmallImageList
		{
			get { return _imgSmall; }
			set
			{
				_imgSmall = value;
				if (_iItemHeigth <= 0)
				{
					base.SmallImageList = value;
					return;
				}
				ImageList imgRows = new ImageList();
				imgRows.ImageSize = new Size(value == null ? 1 : value.ImageSize.Width, _iItemHeigth);
				if (value != null)
				{
					foreach (Image img in value.Images)
					{
						Bitmap bmpRow = new Bitmap(imgRows.ImageSize.Width, _iItemHeigth);
						using (Graphics g = Graphics.FromImage(bmpRow))
							g.DrawImage(img, 0, (_iItemHeigth - img.Height) / 2);
						imgRows.Images.Add(bmpRow);
					}
				}
				base.SmallImageList = imgRows;
			}
		}

		public bool ShowSelection
		{
			get { return !HideSelection; }
			set { HideSelection = !value; }
		}

		protected override void OnItemActivate(EventArgs e)
		{
			if (SelectedItem != null && SelectedItem.Enabled)
				base.OnItemActivate(e);
		}
	}
}
