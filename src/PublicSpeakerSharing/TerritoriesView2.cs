#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS1998
#pragma warning disable CA1416

namespace PublicSpeakerSharing {
    public sealed class TerritoriesView2 : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
    
        internal System.Windows.Controls.TextBox TerritoryTextBox;
        
        internal System.Windows.Controls.Grid CenterColumnGrid;
        
        internal System.Windows.Controls.ContentControl DetailContent;
        
        private bool _contentLoaded;
        
        public TerritoriesView2()
        {
            InitializeComponent();
        }
        
        private void CenterSplitter_DragDelta(object sender, System.EventArgs args)
        {
            ((MainViewModel)this.DataContext).TerritoriesViewModel.TerritoriesCenterColumnWidth = CenterColumnGrid.ActualWidth;
        }
        
        private void ColumnHeader_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            System.Windows.Controls.Primitives.DataGridColumnHeader header = sender as System.Windows.Controls.Primitives.DataGridColumnHeader;
            
            if ((object)header != null)
            {
                if (header.Column.DisplayIndex == 0)
                {
                    ((MainViewModel)this.DataContext).TerritoriesViewModel.SetTerritoryListFilter(NWS_Desktop.UI_Objects.Enums.MapMode.Number);
                }
                else
                {
                    if (header.Column.DisplayIndex == 1)
                    {
                        ((MainViewModel)this.DataContext).TerritoriesViewModel.SetTerritoryListFilter(NWS_Desktop.UI_Objects.Enums.MapMode.Name);
                    }
                    else
                    {
                        if (header.Column.DisplayIndex == 2)
                        {
                            ((MainViewModel)this.DataContext).TerritoriesViewModel.SetTerritoryListFilter(NWS_Desktop.UI_Objects.Enums.MapMode.Type);
                        }
                        else
                        {
                            if (header.Column.DisplayIndex == 3)
                            {
                                ((MainViewModel)this.DataContext).TerritoriesViewModel.SetTerritoryListFilter(NWS_Desktop.UI_Objects.Enums.MapMode.Publisher);
                            }
                            else
                            {
                                if (header.Column.DisplayIndex == 4)
                                {
                                    ((MainViewModel)this.DataContext).TerritoriesViewModel.SetTerritoryListFilter(NWS_Desktop.UI_Objects.Enums.MapMode.LastWorked);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringResolver.GetString(-280748670), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                TerritoryTextBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 4:
                ((System.Windows.Controls.GridSplitter)(target)).DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.CenterSplitter_DragDelta);
                return;
            case 5:
                CenterColumnGrid = ((System.Windows.Controls.Grid)(target));
                return;
            case 6:
                ((System.Windows.Controls.GridSplitter)(target)).DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.CenterSplitter_DragDelta);
                return;
            case 7:
                DetailContent = ((System.Windows.Controls.ContentControl)(target));
                return;
            default:
                _contentLoaded = true;
                return;
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 2:
                System.Windows.EventSetter headerSetter = new System.Windows.EventSetter();
                headerSetter.Event = System.Windows.Controls.Primitives.ButtonBase.ClickEvent;
                headerSetter.Handler = new System.Windows.RoutedEventHandler((sender, args) => {
                    
                    System.Windows.Controls.Primitives.DataGridColumnHeader header = sender as System.Windows.Controls.Primitives.DataGridColumnHeader;
                    
                    if ((object)header != null)
                    {
                        if (header.Column.DisplayIndex == 0)
                        {
                            ((MainViewModel)this.DataContext).TerritoriesViewModel.SetTerritoryListFilter(NWS_Desktop.UI_Objects.Enums.MapMode.Number);
                        }
                        else
                        {
                            if (header.Column.DisplayIndex == 1)
                            {
                                ((MainViewModel)this.DataContext).TerritoriesViewModel.SetTerritoryListFilter(NWS_Desktop.UI_Objects.Enums.MapMode.LastWorked);
                            }
                        }
                    }
                });
                ((System.Windows.Style)(target)).Setters.Add(headerSetter);
                return;
            case 3:
                System.Windows.EventSetter columnSetter = new System.Windows.EventSetter();
                columnSetter.Event = System.Windows.Controls.Primitives.ButtonBase.ClickEvent;
                columnSetter.Handler = new System.Windows.RoutedEventHandler(this.ColumnHeader_Click);
                ((System.Windows.Style)(target)).Setters.Add(columnSetter);
                return;
            }
        }
    }
}

#pragma warning restore CA1416
#pragma warning restore CS1998
#pragma warning restore CS0108
#pragma warning restore CS1591
