/*
 * Code-behind for the left panel's image list. It turns a click on an already selected item's
 * label into in-place renaming, and passes selection, Delete and mouse-up events to the
 * MainViewModel in the DataContext. The label click backs up the name and captures the mouse;
 * losing focus copies the backup back and releases the capture. Enter renames the file and updates
 * the backup before moving focus, so the restore keeps the new name. Escape only moves focus, so
 * the typed text is reverted.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CapPerformer.Models.MainWindow;
using CapPerformer.Other;
using CapPerformer.Properties;

namespace CapPerformer.ViewModels.Main
{
    /// <summary>
    /// Interaction logic for LeftPanel.xaml
    /// </summary>
    public partial class LeftPanel : UserControl
    {
        public LeftPanel()
        {
            InitializeComponent();
        }

        private void LabelTextBlockPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TextBlock textBlock)) return;
            if (!(textBlock.DataContext is ImageDetailsModel img)) return;

            // Only an item that is already selected starts editing, so the first click selects the
            // image and a later click on its label renames it.
            if (!(img.IsSelected))
                return; // Ignores when clicked without image first. For 1st click, click on image will do, than label

            imgListFolder.SelectedItems.Clear();
            img.IsSelected = true;
            img.IsEditing = true;
            // The name is backed up so the lost-focus handler can put it back if no rename
            // completes.
            img.BackupFileNameWithoutExtension = img.FileNameWithoutExtension;

            // The edit box is looked up under the label's visual parent, and focusing it is queued
            // on the dispatcher instead of being done inside this mouse handler.
            var parent = VisualTreeHelper.GetParent(textBlock);
            var textBox = parent.GetVisualChild<TextBox>();
            if (textBox != null)
            {
                Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    textBox.Focus();
                    textBox.SelectionStart = textBox.Text.Length;
                }));
            }

            // SubTree capture sends mouse input to this panel and its children while the label is
            // being edited.
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        private void LabelTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox textBox)) return;
            if (!(textBox.DataContext is ImageDetailsModel img)) return;
            img.IsEditing = false;

            img.FileNameWithoutExtension = img.BackupFileNameWithoutExtension;
            ReleaseMouseCapture();
        }

        private MainViewModel MainViewModel => DataContext as MainViewModel;

        private void ImgListFolderKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete) return;
            if (sender is ListView lv && lv.SelectedItem != null)
                MainViewModel.DeleteFromViewListWithImages((ImageDetailsModel) lv.SelectedItem);
        }

        private void LabelTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    if (!(sender is TextBox textBox)) return;
                    if (!(textBox.DataContext is ImageDetailsModel img)) return;
                    // Example: directory C:\caps, backup a, typed b and extension .jpg give a move
                    // from C:\caps\a.jpg to C:\caps\b.jpg; the extension is appended as is.
                    var dir = Path.GetDirectoryName(img.Path);
                    var fromWithoutExtenstion = img.BackupFileNameWithoutExtension;
                    var toWithoutExtenstion = textBox.Text;
                    var extension = img.Extension;
                    var fromName = Path.Combine(dir, fromWithoutExtenstion) + extension;
                    var toName = Path.Combine(dir, toWithoutExtenstion) + extension;
                    // An existing target, including the unchanged name itself, stops the rename
                    // and leaves the box focused, with the key marked handled.
                    if (!File.Exists(toName))
                    {
                        File.Move(fromName, toName);
                        // This must come before the focus move below, whose lost-focus handler
                        // copies the backup into the visible name.
                        img.BackupFileNameWithoutExtension = toWithoutExtenstion;
                        img.FileName = toWithoutExtenstion + img.Extension;
                        img.Path = Path.GetDirectoryName(img.Path) + "\\" + img.FileName;
                        MainViewModel.RenameCap(fromWithoutExtenstion + img.Extension, img.FileName);
                        textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        MainViewModel.StatusInfoViewModel.SetNewMessage(CapPerformer.Properties.Resources.FileNameChanged,
                            new StatusLevelOk(), 5000);
                    }
                    else
                    {
                        MessageBox.Show(CapPerformer.Properties.Resources.FileAlreadyExists);
                        e.Handled = true;
                    }
                }
                catch (Exception) // If failed on renaming
                {
                    // A failure in the move or in the view-model updates only shows an error
                    // status; the typed text stays until focus is lost.
                    e.Handled = true;
                    MainViewModel.StatusInfoViewModel.SetNewMessage(CapPerformer.Properties.Resources.FileNameNotChanged,
                        new StatusLevelError(), 5000);
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (!(sender is TextBox textBox)) return;
                textBox.MoveFocus(
                    new TraversalRequest(FocusNavigationDirection.Previous)); // Released focus even if nothing changed
            }
        }

        private void ImgListFolderSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Forwards the new selection, which may be null, and does nothing while no
            // MainViewModel is the DataContext.
            MainViewModel?.FolderListSelectionChangedCommand.Execute(((ListView)sender).SelectedItem);
        }

        private void ImgListFolderPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // After a click, the selected image's base name is offered as the name for a new cap.
            if (((ListView) sender).SelectedItem != null)
                MainViewModel.NameOfNewCap = ((ImageDetailsModel) ((ListView) sender).SelectedItem).FileNameWithoutExtension;
        }
    }
}
