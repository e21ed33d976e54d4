/*
 * Combines three flags into one enable decision and raises it as an event. Each property setter
 * stores its value, then calls handleNewEvent, which fires the AND of all three flags to
 * subscribers. This happens on every set, even when the value and the result are unchanged.
 */
using System;
using WComp.Beans;

// <doc>
// <desc>
// Detect state of various bools and send newly enabled state bool as event
// </desc>
// </doc>

namespace WComp.Beans
{
	[Bean(Category="QuaneroTracker")]
	public class BeanEnableDetection
	{
		public delegate void EnableValueEventHandler(bool val);
		public event EnableValueEventHandler EventHandler;
		private bool onOff;

		public bool OnOff
		{
			get { return this.onOff; }
			set {
				this.onOff = value;
				handleNewEvent(this.onOff, 
					this.isNotUploading,
					this.takePictureOk);
			}
		}

		/// <summary>
		/// Starts true, as does takePictureOk, so setting OnOff to true alone yields a true event.
		/// </summary>
		private bool isNotUploading = true;

		public bool IsNotUploading
		{
			get { return this.isNotUploading; }
			set {
				this.isNotUploading = value;
				handleNewEvent(this.onOff, 
					this.isNotUploading,
					this.takePictureOk);
			}
		}

		private bool takePictureOk = true;

		public bool TakePictureOk
		{
			get { return this.takePictureOk; }
			set {
				this.takePictureOk = value;
				handleNewEvent(this.onOff, 
					this.isNotUploading,
					this.takePictureOk);
			}
		}
		
		private void FireEnableDetectionEvent(bool enableDetection)
		{
			// With no subscribers the computed result is simply dropped.
			if(this.EventHandler != null)
			{
				EventHandler(enableDetection);
			}
		}
		private void handleNewEvent(bool _onOff, bool _isNotUploading, bool _takePictureOk)
		{
			FireEnableDetectionEvent(_onOff && 
				_isNotUploading && 
				_takePictureOk);
		}
	}
}
