// Stand-in for Xamarin.CommunityToolkit's EventToCommandBehavior: runs a command when the named event of its view fires.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        EventInfo eventInfo;
        Delegate handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // The behavior shares its view's binding context, so {Binding} on Command reaches the view model.
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event {EventName} on {bindable.GetType().Name}");
            handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnTriggerHandled)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            eventInfo.RemoveEventHandler(bindable, handler);
            RemoveBinding(BindingContextProperty);
            base.OnDetachingFrom(bindable);
        }

        void OnTriggerHandled(object sender, object eventArgs)
        {
            // This stub always passes the raw event args to Command. The toolkit's behavior also
            // offers CommandParameter and EventArgsConverter to choose the parameter, and this
            // stub has neither.
            if (Command?.CanExecute(eventArgs) == true)
                Command.Execute(eventArgs);
        }
    }
}
