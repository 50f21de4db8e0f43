// Plain stand-in for DevExpress WPF controls (not served): each control derives from the nearest
// WPF control, with only the members and dependency properties that the program and its XAML use.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/propertygrid", "DevExpress.Xpf.PropertyGrid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI.Interactivity")]

namespace DevExpress.Xpf.Core
{
	public class ThemedWindow : Window
	{
	}

	/// <summary>
	/// Shows one splash window at a time
	/// </summary>
	public static class DXSplashScreen
	{
		private static Window s_splashScreen;

		public static void Show<T>(WindowStartupLocation startupLocation) where T : Window, new()
		{
			s_splashScreen = new T { WindowStartupLocation = startupLocation };
			s_splashScreen.Show();
		}

		/// <summary>
		/// Closes the splash window, from any thread
		/// </summary>
		public static void Close()
		{
			Window splashScreen = s_splashScreen;
			s_splashScreen = null;
			splashScreen?.Dispatcher.Invoke(splashScreen.Close);
		}
	}

	/// <summary>
	/// Visible while DeferedVisibility is true
	/// </summary>
	public class WaitIndicator : ContentControl
	{
		public static readonly DependencyProperty DeferedVisibilityProperty =
			DependencyProperty.Register(nameof(DeferedVisibility), typeof(bool), typeof(WaitIndicator),
			                            new PropertyMetadata(false, (d, e) => ((UIElement)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

		public WaitIndicator()
		{
			Visibility = Visibility.Collapsed;
			Content    = "...";
		}

		public bool DeferedVisibility
		{
			get => (bool)GetValue(DeferedVisibilityProperty);
			set => SetValue(DeferedVisibilityProperty, value);
		}
	}
}

namespace DevExpress.Xpf.Editors
{
	/// <summary>
	/// A text box that shows and sets EditValue; a double click on the text raises DefaultButtonClick
	/// </summary>
	public class ButtonEdit : TextBox
	{
		public static readonly DependencyProperty EditValueProperty =
			DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(ButtonEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public ButtonEdit()
		{
			SetBinding(TextProperty, new Binding(nameof(EditValue)) { Source = this, Mode = BindingMode.TwoWay });
		}

		public object EditValue
		{
			get => GetValue(EditValueProperty);
			set => SetValue(EditValueProperty, value);
		}

		public event RoutedEventHandler DefaultButtonClick;

		protected virtual void OnDefaultButtonClick(object sender, RoutedEventArgs e)
		{
		}

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			DefaultButtonClick?.Invoke(this, e);
		}
	}

	public class ComboBoxEdit : ComboBox
	{
		public static readonly DependencyProperty EditValueProperty =
			DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(ComboBoxEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public ComboBoxEdit()
		{
			SetBinding(SelectedItemProperty, new Binding(nameof(EditValue)) { Source = this, Mode = BindingMode.TwoWay });
		}

		public object EditValue
		{
			get => GetValue(EditValueProperty);
			set => SetValue(EditValueProperty, value);
		}
	}
}

namespace DevExpress.Xpf.Dialogs
{
	public class DXOpenFileDialog
	{
		public string FileName { get; set; }

		public bool? ShowDialog()
		{
			var dialog = new Microsoft.Win32.OpenFileDialog { FileName = FileName };
			bool? result = dialog.ShowDialog();
			FileName = dialog.FileName;
			return result;
		}
	}

	public class DXFolderBrowserDialog
	{
		public bool ShowNewFolderButton { get; set; }

		public string SelectedPath { get; set; }

		public bool? ShowDialog()
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog { ShowNewFolderButton = ShowNewFolderButton, SelectedPath = SelectedPath })
			{
				if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return false;
				SelectedPath = dialog.SelectedPath;
				return true;
			}
		}
	}
}

namespace DevExpress.Xpf.Grid
{
	/// <summary>
	/// A grid of rows with detail rows that can be expanded
	/// </summary>
	public class GridControl : DataGrid
	{
		private TableView m_view;

		public GridControl()
		{
			AutoGenerateColumns = false;
			DataController      = new DataController(this);
		}

		public DataController DataController { get; }

		public TableView View
		{
			get => m_view;
			set
			{
				m_view      = value;
				m_view.Grid = this;
			}
		}

		public void SetMasterRowExpanded(int rowHandle, bool expand, object detailDescriptor)
		{
			if (rowHandle >= 0)
				SetDetailsVisibilityForItem(Items[rowHandle], expand ? Visibility.Visible : Visibility.Collapsed);
		}
	}

	public class DataController
	{
		private readonly GridControl m_grid;

		public DataController(GridControl grid)
		{
			m_grid = grid;
		}

		/// <summary>
		/// Gets the index of the row that holds the value, or -1
		/// </summary>
		public int FindRowByRowValue(object value, int startRowHandle) => m_grid.Items.IndexOf(value);
	}

	/// <summary>
	/// A column that shows the property named by FieldName
	/// </summary>
	public class GridColumn : DataGridTextColumn
	{
		public string FieldName
		{
			get => (Binding as Binding)?.Path.Path;
			set => Binding = new Binding(value);
		}
	}

	public class TableView : FrameworkElement
	{
		public GridControl Grid { get; internal set; }

		public void BestFitColumn(DataGridColumn column) => column.Width = DataGridLength.Auto;
	}
}

namespace DevExpress.Xpf.PropertyGrid
{
	/// <summary>
	/// Hands on to the framework's own property grid (Windows Forms), which reads the properties through
	/// TypeDescriptor and so through the metadata of MetadataLocator.Default
	/// </summary>
	public class PropertyGridControl : WindowsFormsHost
	{
		public static readonly DependencyProperty SelectedObjectProperty =
			DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGridControl),
			                            new PropertyMetadata(null, (d, e) => ((PropertyGridControl)d).OnSelectedObjectChanged(e)));

		private readonly System.Windows.Forms.PropertyGrid m_grid = new System.Windows.Forms.PropertyGrid();

		public PropertyGridControl()
		{
			Child = m_grid;
		}

		public object SelectedObject
		{
			get => GetValue(SelectedObjectProperty);
			set => SetValue(SelectedObjectProperty, value);
		}

		private void OnSelectedObjectChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is INotifyPropertyChanged oldItem)
				oldItem.PropertyChanged -= OnSelectedObjectPropertyChanged;
			if (e.NewValue is INotifyPropertyChanged newItem)
				newItem.PropertyChanged += OnSelectedObjectPropertyChanged;
			m_grid.SelectedObject = e.NewValue;
		}

		/// <summary>
		/// Shows values that the program sets, once the grid's own edit is done; edits made in the grid are
		/// not WPF input, so the commands are queried again here
		/// </summary>
		private void OnSelectedObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
			=> Dispatcher.BeginInvoke(new Action(() =>
			{
				m_grid.Refresh();
				CommandManager.InvalidateRequerySuggested();
			}));
	}
}
