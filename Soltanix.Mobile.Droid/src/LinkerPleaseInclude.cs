/*
 * Uses the events and properties of Android widgets that MvvmCross bindings reach through
 * reflection, so that the linker sees them used in code and keeps them in linked builds.
 * Subscribing to an event keeps that event, and reading and then writing a property keeps both its
 * getter and its setter. What the handlers do matters only as a reference to those members.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using System.Collections.Specialized;
using Android.Text;
using System.Windows.Input;

namespace Soltanix.Mobile.Droid
{	
	public class LinkerPleaseInclude
	{
		/// <summary>
		/// Keeps Click and Text, which button bindings use, and the Selected property.
		/// </summary>
		public void Include (Button button)
		{
            button.Click += (s, e) => {
				button.Text = button.Text + string.Empty;
			};
			button.Selected = !button.Selected;
		}

		public void Include (CheckBox checkBox)
		{
			checkBox.CheckedChange += (sender, args) =>
			{
				checkBox.Checked = !checkBox.Checked;
			};
		}		

		public void Include (View view)
		{			
			view.Click += (s, e) => {
				view.ContentDescription = view.ContentDescription + string.Empty;
			};
		}

        /// <summary>
        /// Keeps TextChanged and Text, which two-way text binding listens to and sets, along with
        /// Hint.
        /// </summary>
        public void Include(TextView textView)
        {
            textView.TextChanged += (sender, args) => textView.Text = string.Empty + textView.Text;    
            textView.Hint = string.Empty + textView.Hint;
        }

		public void Include (CompoundButton compoundButton)
		{			
			compoundButton.CheckedChange += 
				(sender, args) => compoundButton.Checked = !compoundButton.Checked;
		}

		public void Include (SeekBar seekBar)
		{			
			seekBar.ProgressChanged += 
				(sender, args) => seekBar.Progress = seekBar.Progress + 1;
		}

		public void Include (Switch sw)
		{			
			sw.CheckedChange += 
				(sender, args) => sw.Checked = !sw.Checked;
		}

		public void Include (ProgressBar pb)
		{
			pb.Progress = pb.Progress + 1;
			pb.Max = pb.Max + 100;
			pb.Indeterminate = !pb.Indeterminate;
		}

		public void Include (CheckedTextView ctv)
		{
			ctv.Text = ctv.Text + string.Empty;
		}

		public void Include (ToggleButton tb)
		{
			tb.CheckedChange += (sender, e) => tb.Checked = !tb.Checked;
		}

		/// <summary>
		/// Reading every property of the event arguments keeps them for collection-bound list
		/// adapters.
		/// </summary>
		public void Include (INotifyCollectionChanged changed)
		{			
			changed.CollectionChanged += (s, e) => 
			{	
				var stub = string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);				
			};
		}

        /// <summary>
        /// Keeps CanExecuteChanged, CanExecute and Execute, which command bindings call.
        /// </summary>
        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
                {
                    if (command.CanExecute(null))
                        command.Execute(null);
                };
        }

	}
}
