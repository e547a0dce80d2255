/*
 * A numeric entry panel that links a NumPad to a TextBox supplied by the caller, shows a fixed
 * minimum of 0 and a maximum set through MaxValue, and reports OK or Cancel. The constructor
 * stores the resource manager first and then builds and lays out every child control. Both buttons
 * record the outcome in a shared result field and then raise Closed. The host reads DialogResult
 * from inside its Closed handler.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.GTPU.Windows.Forms;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics;

namespace DRAVEVIO.Robotics.Processes.PickMaster
{ 
	public class PmIONumEditor : DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl
	{
		private DRAVEVIO.Robotics.Tps.Windows.Forms.NumPad _numpad;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _btnOk;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _btnCancel;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox _groupMaxMin;
		private System.Windows.Forms.Label _lblMin;
		private System.Windows.Forms.Label _lblMax;
		/// <summary>
		/// Starts as Cancel, so a host that reads DialogResult before any button press sees Cancel.
		/// </summary>
		private DialogResult _result = DialogResult.Cancel;

		/// <summary>
		/// Only stored and shown in the max label; no code here checks the entered value against
		/// it.
		/// </summary>
		private int _iMaxValue = 0;
		private DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _ResMan;
		/// <summary>
		/// Raised by both buttons, always after _result has been updated.
		/// </summary>
		public event EventHandler Closed;
		public System.Windows.Forms.DialogResult DialogResult{get{return _result;}}
		/// <summary>
		/// Write-only; rebuilds the max label, so setting 255 gives the localized max caption
		/// followed by ": 255". It needs _lblMax and _ResMan, so it works only between construction
		/// and Dispose.
		/// </summary>
		public int MaxValue { set {_iMaxValue = value; _lblMax.Text = string.Format("{0}: {1}", _ResMan.GetString("OPTPM_IO_MAX"), _iMaxValue.ToString());}}
		
  
		public PmIONumEditor(System.Windows.Forms.TextBox GroupSignalValue, TpsResourceManager ResMan)
		{
			// Must be assigned before DRAVEVIOInitialize, which reads every caption from _ResMan.
			this._ResMan = ResMan;
			DRAVEVIOInitialize(GroupSignalValue);
		}		
 
		private void DRAVEVIOInitialize(System.Windows.Forms.TextBox GroupSignalValue)
		{
			this.Size = new System.Drawing.Size(210,325);

			_numpad = new DRAVEVIO.Robotics.Tps.Windows.Forms.NumPad();
			_numpad.Size = new System.Drawing.Size(195,200);
			_numpad.Location = new System.Drawing.Point(10, 10);
			// Key presses go straight into the caller's TextBox; the editor keeps no copy of the
			// value.
			_numpad.Target = GroupSignalValue;

			_btnOk = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			_btnOk.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;		
			_btnOk.Size = new System.Drawing.Size(90,30);
			_btnOk.Location = new System.Drawing.Point(10,280);
			_btnOk.Text = _ResMan.GetString("OPTPM_COMMON_OK");
			_btnOk.Click += new EventHandler(_btnOK_Click);
	
			_btnCancel = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			_btnCancel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;		
			_btnCancel.Size = new System.Drawing.Size(90,30);
			_btnCancel.Location = new System.Drawing.Point(110,280);
			_btnCancel.Text = _ResMan.GetString("OPTPM_COMMON_CANCEL");
			_btnCancel.Click += new EventHandler(_btnCancel_Click);

			_groupMaxMin = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			// The box matches the numpad's width and left edge, and sits at y 210, just below the
			// numpad's bottom edge at 10 + 200.
			_groupMaxMin.Size = new System.Drawing.Size(_numpad.Width, 63);
			_groupMaxMin.Location = new System.Drawing.Point(_numpad.Left, 210);
			_groupMaxMin.Title = String.Format("{0}:", _ResMan.GetString("OPTPM_IO_LIMITS"));
			_groupMaxMin.BackColor = System.Drawing.Color.White;

			_lblMin = new System.Windows.Forms.Label();
			// Horizontal position is half the group width minus half the label's current width.
			_lblMin.Location = new System.Drawing.Point((_groupMaxMin.Width / 2) - (_lblMin.Width / 2), 17);
			_lblMin.TextAlign = ContentAlignment.TopCenter;
			// The minimum is fixed text at 0 and does not depend on MaxValue.
			_lblMin.Text = String.Format("{0}: 0", _ResMan.GetString("OPTPM_IO_MIN"));
			_lblMin.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;

			_lblMax = new System.Windows.Forms.Label();
			_lblMax.Location = new System.Drawing.Point((_groupMaxMin.Width / 2) - (_lblMin.Width / 2), 37);
			_lblMax.TextAlign = ContentAlignment.TopCenter;
			// The number is left off until the MaxValue setter supplies it.
			_lblMax.Text = String.Format("{0}:", _ResMan.GetString("OPTPM_IO_MAX"));
			_lblMax.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;

			_groupMaxMin.Controls.Add(_lblMin);
			_groupMaxMin.Controls.Add(_lblMax);

			this.Controls.Add(_numpad);
			this.Controls.Add(_btnOk);
			this.Controls.Add(_btnCancel);
			this.Controls.Add(_groupMaxMin);
		}

		private void _btnOK_Click(object sender, EventArgs e)
		{
			// Set before raising Closed so that handlers read the new result.
			_result = System.Windows.Forms.DialogResult.OK;
			// Closed has no subscribers until the host attaches one.
			if(Closed != null)
				Closed(this, EventArgs.Empty);
		}

		private void _btnCancel_Click(object sender, EventArgs e)
		{
			_result = System.Windows.Forms.DialogResult.Cancel;
			if(Closed != null)
				Closed(this, EventArgs.Empty);
		}


		/// <summary>
		/// Always use this method to Dispose the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Repeated calls after the first disposal do nothing.
			if(!IsDisposed)
			{
				if(disposing)
				{
					if(_numpad != null)
					{
						_numpad.Dispose();
						_numpad = null;
					}
					if(_btnOk != null)
					{
						_btnOk.Dispose();
						_btnOk = null;
					}
					if(_btnCancel != null)
					{
						_btnCancel.Dispose();
						_btnCancel = null;
					}
					if(_groupMaxMin != null)
					{
						_groupMaxMin.Dispose();
						_groupMaxMin = null;
					}
					if(_lblMin != null)
					{
						_lblMin.Dispose();
						_lblMin = null;
					}
					if(_lblMax != null)
					{
						_lblMax.Dispose();
						_lblMax = null;
					}
				}

				// Reached only on the first call, whatever the value of disposing.
				base.Dispose(disposing);
			}
		}
	}
}
