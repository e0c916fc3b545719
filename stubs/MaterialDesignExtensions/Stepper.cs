// Stand-in for MaterialDesignExtensions, which is not served here: only the members LineView calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignExtensions.Controllers;
using MaterialDesignExtensions.Model;

namespace MaterialDesignExtensions.Controllers
{
    public class StepperController
    {
        private List<IStep> _steps = new List<IStep>();
        private int _index;

        internal int Index => _index;

        internal int Count => _steps.Count;

        public IStep ActiveStep => _index < _steps.Count ? _steps[_index] : null;

        public IStep NextStep => _index + 1 < _steps.Count ? _steps[_index + 1] : null;

        public IStep PreviousStep => _index > 0 ? _steps[_index - 1] : null;

        internal void InitSteps(IEnumerable steps)
        {
            _steps = steps?.Cast<IStep>().ToList() ?? new List<IStep>();
            _index = 0;
        }

        internal bool Move(int offset)
        {
            if (_index + offset < 0 || _index + offset >= _steps.Count)
            {
                return false;
            }
            _index += offset;
            return true;
        }
    }
}

namespace MaterialDesignExtensions.Controls
{
    public delegate void ActiveStepChangedEventHandler(object sender, ActiveStepChangedEventArgs args);

    public class ActiveStepChangedEventArgs : RoutedEventArgs
    {
        public ActiveStepChangedEventArgs(RoutedEvent routedEvent, object source, IStep step) : base(routedEvent, source)
        {
            Step = step;
        }

        public IStep Step { get; }
    }

    /// <summary>
    /// Shows the active step's header ("n/count: title") above its Content. Continue and Back move
    /// one step and raise ActiveStepChanged; each time the stepper is loaded (or Steps is set
    /// while it is loaded) it starts again at the first step and announces it.
    /// </summary>
    public class Stepper : ContentControl
    {
        public static readonly DependencyProperty StepsProperty = DependencyProperty.Register(nameof(Steps), typeof(IEnumerable), typeof(Stepper),
            new PropertyMetadata(null, (d, e) => ((Stepper)d).OnStepsChanged()));

        public static readonly RoutedEvent ActiveStepChangedEvent = EventManager.RegisterRoutedEvent(nameof(ActiveStepChanged), RoutingStrategy.Bubble,
            typeof(ActiveStepChangedEventHandler), typeof(Stepper));

        private readonly TextBlock _header = new TextBlock { Margin = new Thickness(8), FontWeight = FontWeights.Bold };
        private readonly ContentPresenter _stepContent = new ContentPresenter();

        public Stepper()
        {
            DockPanel.SetDock(_header, Dock.Top);
            Content = new DockPanel { Children = { _header, _stepContent } };
            Loaded += (sender, e) => OnStepsChanged();
        }

        public IEnumerable Steps
        {
            get { return (IEnumerable)GetValue(StepsProperty); }
            set { SetValue(StepsProperty, value); }
        }

        public StepperController Controller { get; } = new StepperController();

        public event ActiveStepChangedEventHandler ActiveStepChanged
        {
            add { AddHandler(ActiveStepChangedEvent, value); }
            remove { RemoveHandler(ActiveStepChangedEvent, value); }
        }

        public void Continue()
        {
            if (Controller.Move(1))
            {
                Announce();
            }
        }

        public void Back()
        {
            if (Controller.Move(-1))
            {
                Announce();
            }
        }

        private void OnStepsChanged()
        {
            Controller.InitSteps(Steps);
            if (IsLoaded)
            {
                Announce();
            }
        }

        private void Announce()
        {
            IStep step = Controller.ActiveStep;
            _header.Text = step == null ? string.Empty : $"{Controller.Index + 1}/{Controller.Count}: {step.Header}";
            _stepContent.Content = step?.Content;
            if (step != null)
            {
                RaiseEvent(new ActiveStepChangedEventArgs(ActiveStepChangedEvent, this, step));
            }
        }
    }
}
