using Common.Communication;
using Common.Communication.TwoWayCommunication;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using VideoOS.Platform.Client;

namespace Common.Wpf.CustomControls.RemoteDirectoryPickerControl
{
    /// <summary>
    /// A WPF window used for selecting a directory on the remote management server. 
    /// 
    /// <para>Once the window is loaded it asks the management server for its directory structure
    /// through the two-way communication client. See <see cref="RemoteDirectoryPickerConfig"/> for the request keys.</para>
    /// 
    /// <para>The picker will fetch a list of all logical drives attached to the server and display them in a directory structure.</para>
    /// </summary>
    public partial class RemoteDirectoryPickerDialog : Window, INotifyPropertyChanged
    {
        private readonly TwoWayCommunicationAsyncClient client;

        public event PropertyChangedEventHandler  PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyname=null) 
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname)); 
        }

        private ObservableCollection<DirectoryModel> logicalDrives;
        /// <summary>
        /// A list of the logical drives (C:\,D:\) attached to the management server
        /// </summary>
        public  ObservableCollection<DirectoryModel> LogicalDrives
        {
            get
            {
                // Created on first read so the bound TreeView and Window_Loaded never see null.
                if (logicalDrives == null)
                    logicalDrives = new ObservableCollection<DirectoryModel>();

                return logicalDrives;
            }
            private set
            {
                logicalDrives = value;
                OnPropertyChanged(nameof(LogicalDrives));
            }
        }



        /// <summary>
        /// The path selected in the dialog.
        /// </summary>
        public string SelectedPath { get; set; }

        private string validationMessage;

        public string ValidationMessage
        {
            get { return validationMessage; }
            set 
            { 
                validationMessage = value;
                OnPropertyChanged(nameof(ValidationMessage));
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RemoteDirectoryPickerDialog"/> from a <see cref="TwoWayCommunicationAsyncClient"/>.
        /// </summary>
        /// <param name="twoWayCommunicationAsyncClient"><see cref="TwoWayCommunicationAsyncClient"/> used to send requests to the management server.</param>
        public RemoteDirectoryPickerDialog(TwoWayCommunicationAsyncClient twoWayCommunicationAsyncClient)
        {
            InitializeComponent();
            client = twoWayCommunicationAsyncClient;
            // The XAML bindings to LogicalDrives and ValidationMessage resolve against this
            // window.
            DataContext = this;
        }

        


        //When the window loads, request the fixed logical drives from the management server
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var response =await client.SendRequestAsync<List<DirectoryModel>>(RemoteDirectoryPickerConfig.GetFixedLogicalDrives);
            // The bound collection and ValidationMessage are updated on the UI thread. On failure
            // only the error text is shown and the drive list stays empty.
            ClientControl.Instance.CallOnUiThread(()=> {
                if (response.Status != ResponseStatuses.Ok)
                {
                    ValidationMessage = response.ErrorMessage;
                    return;
                }

                foreach(var drive in response.Data)
                {
                    LogicalDrives.Add(drive);
                }
            });
           
        }

        private void TreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem treeViewItem && treeViewItem.Items.Count == 0)
            {
                // A node with no items yet gets one empty DirectoryModel as a placeholder, so it
                // shows an expander before its subfolders are known; a node loaded again keeps what
                // it holds. TreeViewItem_Expanded replaces it.
                treeViewItem.Items.Add(new DirectoryModel());
            }
        }

        private async void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // Only a node still holding just the placeholder (blank FullPath) is fetched, so each
            // node queries the server once.
            if (sender is TreeViewItem treeViewItem
                && treeViewItem.Items.Count == 1
                && string.IsNullOrWhiteSpace((treeViewItem.Items[0] as DirectoryModel).FullPath))
            {
                // Header is the node's DirectoryModel, whose ToString gives its FullPath, e.g. C:\
                // for a drive.
                var response = await client.SendRequestAsync<string, List<DirectoryModel>>(RemoteDirectoryPickerConfig.GetSubFolders, treeViewItem.Header.ToString());
                ClientControl.Instance.CallOnUiThread(()=> {
                    if (response.Status == ResponseStatuses.Ok)
                    {
                        treeViewItem.Items.Clear();
                        foreach (var dir in response.Data)
                        {
                            treeViewItem.Items.Add(dir);
                        }
                    }
                    else
                    {
                        // Clearing also removes the placeholder, so a failed node stays empty and
                        // is not requested again until it is loaded again.
                        treeViewItem.Items.Clear();
                        ValidationMessage = response.ErrorMessage;
                        e.Handled = true;
                    }
                });
                
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // ToString gives the FullPath. This is null when the selection is cleared and an empty
            // string for a placeholder.
            SelectedPath = e.NewValue?.ToString();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // The caller reads SelectedPath after a true result. It may still be null if nothing
            // was picked.
            DialogResult =true;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
