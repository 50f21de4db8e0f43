// Plain stand-in for DevExpress MVVM (not served): only the types and members that the program uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI;

namespace DevExpress.Mvvm
{
	/// <summary>
	/// View model with stored property values and the services that its views register
	/// </summary>
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		private readonly Dictionary<string, object> m_values   = new Dictionary<string, object>();
		private readonly List<ServiceBase>          m_services = new List<ServiceBase>();

		public event PropertyChangedEventHandler PropertyChanged;

		public bool IsInDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

		protected T GetValue<T>([CallerMemberName] string propertyName = null)
			=> m_values.TryGetValue(propertyName, out object value) ? (T)value : default(T);

		protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = null)
		{
			if (Equals(GetValue<T>(propertyName), value))
				return false;
			m_values[propertyName] = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			return true;
		}

		/// <summary>
		/// Looks only in this view model's own list. DevExpress can also fall back to a parent view
		/// model's services, which this stub has no notion of.
		/// </summary>
		protected T GetService<T>() where T : class => m_services.OfType<T>().FirstOrDefault();

		internal void RegisterService(ServiceBase service)
		{
			if (!m_services.Contains(service))
				m_services.Add(service);
		}
	}

	public class DelegateCommand<T> : ICommand
	{
		private readonly Action<T>    m_execute;
		private readonly Func<T, bool> m_canExecute;

		public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
		{
			m_execute    = execute;
			m_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public bool CanExecute(object parameter) => m_canExecute?.Invoke((T)parameter) ?? true;

		public void Execute(object parameter) => m_execute((T)parameter);
	}

	public class DelegateCommand : DelegateCommand<object>
	{
		public DelegateCommand(Action execute, Func<bool> canExecute = null)
			: base(parameter => execute(), canExecute == null ? (Func<object, bool>)null : parameter => canExecute())
		{
		}
	}

	public interface IDispatcherService
	{
	}
}

namespace DevExpress.Mvvm.DataAnnotations
{
	public interface IMetadataProvider<T>
	{
		void BuildMetadata(MetadataBuilder<T> builder);
	}

	/// <summary>
	/// Builds the metadata of each provider; the locator set as Default adds it to TypeDescriptor, which the
	/// property grid reads: hidden properties are left out, read-only ones are marked ReadOnly
	/// </summary>
	public class MetadataLocator
	{
		private static MetadataLocator s_default;

		private readonly Dictionary<Type, MetadataBuilder> m_metadata = new Dictionary<Type, MetadataBuilder>();

		public static MetadataLocator Default
		{
			get => s_default;
			set
			{
				s_default = value;
				foreach (KeyValuePair<Type, MetadataBuilder> metadata in value.m_metadata)
					TypeDescriptor.AddProvider(new MetadataDescriptionProvider(metadata.Key, metadata.Value), metadata.Key);
			}
		}

		public static MetadataLocator Create() => new MetadataLocator();

		public MetadataLocator AddMetadata<TProvider>()
		{
			Type providerType = typeof(TProvider).GetInterfaces().First(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IMetadataProvider<>));
			Type itemType     = providerType.GetGenericArguments()[0];
			var  builder      = (MetadataBuilder)Activator.CreateInstance(typeof(MetadataBuilder<>).MakeGenericType(itemType));
			providerType.GetMethod(nameof(IMetadataProvider<object>.BuildMetadata)).Invoke(Activator.CreateInstance(typeof(TProvider)), new object[] { builder });
			m_metadata[itemType] = builder;
			return this;
		}

		private class MetadataDescriptionProvider : TypeDescriptionProvider
		{
			private readonly MetadataBuilder m_builder;

			public MetadataDescriptionProvider(Type type, MetadataBuilder builder) : base(TypeDescriptor.GetProvider(type))
			{
				m_builder = builder;
			}

			public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
				=> new MetadataTypeDescriptor(base.GetTypeDescriptor(objectType, instance), m_builder);
		}

		private class MetadataTypeDescriptor : CustomTypeDescriptor
		{
			private readonly MetadataBuilder m_builder;

			public MetadataTypeDescriptor(ICustomTypeDescriptor parent, MetadataBuilder builder) : base(parent)
			{
				m_builder = builder;
			}

			public override PropertyDescriptorCollection GetProperties() => Apply(base.GetProperties());

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => Apply(base.GetProperties(attributes));

			private PropertyDescriptorCollection Apply(PropertyDescriptorCollection properties)
			{
				var result = new List<PropertyDescriptor>();
				foreach (PropertyDescriptor property in properties)
				{
					m_builder.Properties.TryGetValue(property.Name, out PropertyMetadataBuilder metadata);
					if (metadata?.IsHidden == true)
						continue;
					result.Add(metadata?.IsReadOnly == true ? TypeDescriptor.CreateProperty(property.ComponentType, property, ReadOnlyAttribute.Yes) : property);
				}

				return new PropertyDescriptorCollection(result.ToArray());
			}
		}
	}

	public abstract class MetadataBuilder
	{
		internal Dictionary<string, PropertyMetadataBuilder> Properties { get; } = new Dictionary<string, PropertyMetadataBuilder>();
	}

	public class MetadataBuilder<T> : MetadataBuilder
	{
		public PropertyMetadataBuilder Property<TProperty>(Expression<Func<T, TProperty>> property)
		{
			string name = ((MemberExpression)property.Body).Member.Name;
			if (!Properties.TryGetValue(name, out PropertyMetadataBuilder metadata))
				Properties[name] = metadata = new PropertyMetadataBuilder();
			return metadata;
		}
	}

	public class PropertyMetadataBuilder
	{
		internal bool IsHidden { get; private set; }

		internal bool IsReadOnly { get; private set; }

		public PropertyMetadataBuilder Hidden()
		{
			IsHidden = true;
			return this;
		}

		public PropertyMetadataBuilder ReadOnly()
		{
			IsReadOnly = true;
			return this;
		}
	}
}

namespace DevExpress.Mvvm.Native
{
	public class DXObservableCollection<T> : ObservableCollection<T>
	{
		public DXObservableCollection()
		{
		}

		public DXObservableCollection(IEnumerable<T> items) : base(items)
		{
		}
	}
}

namespace DevExpress.Mvvm.UI
{
	/// <summary>
	/// A service attached to an element through Interaction.Behaviors; it registers with the view model in the element's DataContext
	/// </summary>
	public class ServiceBase : DependencyObject
	{
		public FrameworkElement AssociatedObject { get; private set; }

		internal void Attach(FrameworkElement element)
		{
			// A service here registers only with a ViewModelBase found in DataContext. DevExpress
			// registers with any DataContext that implements ISupportServices.
			AssociatedObject = element;
			(element.DataContext as ViewModelBase)?.RegisterService(this);
			element.DataContextChanged += (sender, e) => (e.NewValue as ViewModelBase)?.RegisterService(this);
		}
	}
}

namespace DevExpress.Mvvm.UI.Interactivity
{
	public static class Interaction
	{
		public static readonly DependencyProperty BehaviorsProperty =
			DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));

		public static BehaviorCollection GetBehaviors(FrameworkElement element)
		{
			if (!(element.GetValue(BehaviorsProperty) is BehaviorCollection behaviors))
			{
				behaviors = new BehaviorCollection(element);
				element.SetValue(BehaviorsProperty, behaviors);
			}

			return behaviors;
		}
	}

	public class BehaviorCollection : Collection<ServiceBase>
	{
		private readonly FrameworkElement m_element;

		public BehaviorCollection(FrameworkElement element)
		{
			m_element = element;
		}

		protected override void InsertItem(int index, ServiceBase item)
		{
			base.InsertItem(index, item);
			item.Attach(m_element);
		}
	}
}
