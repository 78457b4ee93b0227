// Stand-in for System.Windows.Interactivity, which no registry here serves: event triggers that run their
// command actions when the named event of the element they are attached to is raised. Only what
// GoldenEye's XAML uses.
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }

            return triggers;
        }
    }

    public class TriggerCollection : Collection<EventTrigger>
    {
        private readonly DependencyObject owner;

        public TriggerCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, EventTrigger item)
        {
            base.InsertItem(index, item);
            item.Attach(this.owner);
        }
    }

    [ContentProperty("Actions")]
    public class EventTrigger
    {
        public EventTrigger()
        {
            this.Actions = new Collection<InvokeCommandAction>();
        }

        public string EventName { get; set; }

        public Collection<InvokeCommandAction> Actions { get; private set; }

        internal void Attach(DependencyObject owner)
        {
            foreach (InvokeCommandAction action in this.Actions)
            {
                BindingOperations.SetBinding(action, FrameworkElement.DataContextProperty, new Binding("DataContext") { Source = owner });
            }

            var eventInfo = owner.GetType().GetEvent(this.EventName);
            eventInfo.AddEventHandler(owner, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, "OnEvent"));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (InvokeCommandAction action in this.Actions)
            {
                action.Invoke();
            }
        }
    }

    /// <summary>
    /// Its DataContext follows the element the trigger is attached to, so Command can be bound.
    /// </summary>
    public class InvokeCommandAction : FrameworkElement
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        internal void Invoke()
        {
            // Always passes null. This stub has no CommandParameter, unlike the library's
            // InvokeCommandAction.
            if (this.Command != null && this.Command.CanExecute(null))
            {
                this.Command.Execute(null);
            }
        }
    }
}
