/*
 * Code-behind for the main window: it pushes processed images into two image boxes and handles
 * in-place renaming, deletion and name picking for the folder's image list. Renaming goes through
 * three handlers that share each ImageDetailsModel's BackupFileNameWithoutExtension: a click on an
 * already selected label opens the editor and stores the current name, Enter renames the file on
 * disk and reports to MainViewModel, and losing focus closes the editor and restores the stored
 * name. Delete and mouse-up forward the selected item to the view model.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Emgu.CV;
using Emgu.CV.Structure;

using CapPerformer.Models.MainWindow;
using CapPerformer.Other;
using CapPerformer.ViewModels.Common;

namespace CapPerformer.ViewModels.MainWindow
{
	/// <summary>
	/// Interaction logic for MainView.xaml
	/// </summary>
	public partial class MainView
	{
		/// <summary>
		/// Null whenever DataContext is anything other than a MainViewModel.
		/// </summary>
		private MainViewModel MainViewModel => DataContext as MainViewModel;

		public MainView()
		{
			InitializeComponent();
			Loaded += (s, e) => ((BaseViewModel)DataContext).RegisterWindow(this);
		}

		public Task UpdateImageOfCroppedCap(Image<Bgr, byte> img)
		{
			return Task.Run(() => ibReadyToSave.Image = img);
		}

		public Task UpdateScan(Image<Bgr, byte> img)
		{
			return Task.Run(() => ibCanny.Image = img);
		}

		private void LabelTextBlockPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Editing starts only when the label of an already selected item is clicked, so the
			// first click selects and a later click begins renaming.
			if (!(sender is System.Windows.Controls.TextBlock textBlock)) return;
			if (!(textBlock.DataContext is ImageDetailsModel imageDetailsModel)) return;
			if (!imageDetailsModel.IsSelected) return;

			// Clearing deselects every item, including this one, so it is marked selected again
			// below.
			imgListFolder.SelectedItems.Clear();

			imageDetailsModel.IsSelected = true;
			imageDetailsModel.IsEditing = true;
			// Enter uses this stored name as the old file name, and losing focus restores it,
			// which discards unsaved typing.
			imageDetailsModel.BackupFileNameWithoutExtension = imageDetailsModel.FileNameWithoutExtension;

			DependencyObject parent = VisualTreeHelper.GetParent(textBlock);
			// The editor is found among the visual children of the label's parent.
			var child = CustomVisualTreeHelper.GetVisualChild<System.Windows.Controls.TextBox>(parent);

			if (child != null)
			{
				// Focus is queued on the Dispatcher so it runs after the current mouse event has
				// been handled.
				Dispatcher.BeginInvoke(new ThreadStart(delegate { child.Focus(); }));
			}

			// The capture is released in LabelTextBoxLostFocus.
			Mouse.Capture(this, CaptureMode.SubTree);
		}

		private void LabelTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				try
				{
					if (!(sender is System.Windows.Controls.TextBox textBox)) return;
					if (!(textBox.DataContext is ImageDetailsModel imageDetailsModel)) return;

					string initialDirectory = Path.GetDirectoryName(imageDetailsModel.Path);
					string oldFileNameWithoutExtension = imageDetailsModel.BackupFileNameWithoutExtension;
					string newFileNameWithoutExtension = textBox.Text;
					string extension = imageDetailsModel.Extension;

					string oldPath = Path.Combine(initialDirectory, oldFileNameWithoutExtension) + extension;
					// Extension is appended directly, so it carries its dot: directory C:\caps,
					// backup "a", text "b", extension ".png" gives C:\caps\a.png and
					// C:\caps\b.png.
					string newPath = Path.Combine(initialDirectory, newFileNameWithoutExtension) + extension;

					// Typing the unchanged name also fails this check, because the target is the
					// file itself.
					if (!File.Exists(newPath))
					{
						File.Move(oldPath, newPath);

						// The backup is updated before focus moves, so the lost-focus handler
						// restores the new name, not the old one.
						imageDetailsModel.BackupFileNameWithoutExtension = newFileNameWithoutExtension;
						imageDetailsModel.FileName = $"{ newFileNameWithoutExtension }{ imageDetailsModel.Extension }";
						imageDetailsModel.Path = Path.GetDirectoryName(imageDetailsModel.Path) + "\\" + imageDetailsModel.FileName;

						MainViewModel.RenameCap($"{ oldFileNameWithoutExtension }{ imageDetailsModel.Extension }", imageDetailsModel.FileName);

						// Moving focus away triggers LabelTextBoxLostFocus, which ends editing.
						textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
						MainViewModel.StatusInfoViewModel.SetNewMessage(Properties.Resources.FileNameChanged, new StatusLevelOk(), 5000);
					}
					else
					{
						MessageBox.Show(Properties.Resources.FileAlreadyExists);
						e.Handled = true;
					}
				}
				catch (Exception)
				{
					// A thrown move leaves focus in the box, so editing stays open.
					e.Handled = true;
					MainViewModel.StatusInfoViewModel.SetNewMessage(Properties.Resources.FileNameNotChanged, new StatusLevelError(), 5000);
				}
			}
			else if (e.Key == Key.Escape)
			{
				if (!(sender is System.Windows.Controls.TextBox textBox)) return;

				// Escape renames nothing; the lost-focus handler puts the stored name back.
				textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
			}
		}

		private void LabelTextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			if (!(sender is System.Windows.Controls.TextBox textBox)) return;
			if (!(textBox.DataContext is ImageDetailsModel imageDetailsModel)) return;

			imageDetailsModel.IsEditing = false;
			imageDetailsModel.FileNameWithoutExtension = imageDetailsModel.BackupFileNameWithoutExtension;

			ReleaseMouseCapture();
		}

		private void ImgListFolderPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Delete) return;

			var imageList = sender as System.Windows.Controls.ListView;
			if (!(imageList?.SelectedItem is ImageDetailsModel selectedImage)) return;

			// SelectedItem is the first selected item, so only that one is removed.
			MainViewModel.DeleteFromViewListWithImages(selectedImage.Path);
		}

		private void ImgListFolderPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Copies the selected item's name without its extension into NameOfNewCap.
			if (((System.Windows.Controls.ListView)sender).SelectedItem != null)
				MainViewModel.NameOfNewCap = ((ImageDetailsModel)((System.Windows.Controls.ListView)sender).SelectedItem).FileNameWithoutExtension;
		}
	}
}
