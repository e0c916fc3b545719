/*
 * Describes a prompt for the operator: the instructions, confirm and cancel button text and
 * visibility, the confirm key, and the callbacks to run. Constructors that take an Action build a
 * confirm-style prompt that sets OnConfirmed. Constructors that take an Action<string> turn on
 * StringInput for text entry and set OnSendValue to receive the entered value. The Visibility
 * properties map the boolean flags to WPF Visibility for binding.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class TaskPromptEventArgs
    {
        public string Instructions { get; set; } = "";
        public string ConfirmButtonText { get; set; } = "Run";
        public string CancelButtonText { get; set; } = "Cancel";

        /// <summary>
        /// The confirm button shows by default, while CancelButtonVisible starts false until a
        /// constructor sets it.
        /// </summary>
        private bool _confirmButtonVisible = true;

        /// <summary>
        /// End is the confirm key unless a constructor supplies another.
        /// </summary>
        public Key ConfirmKey { get; set; } = Key.End;

        /// <summary>
        /// Each constructor replaces only the callbacks it is given, and any callbacks not passed
        /// in keep these defaults.
        /// </summary>
        public Action OnConfirmed { get; set; } = () =>
            new InvalidOperationException("This task expects a string callback");

        public Action<string> OnSendValue { get; private set; } = (string i) =>
            new InvalidOperationException("This task does not expect a string callback");

        public Action OnCancel { get; private set; } = () =>
            new InvalidOperationException("This prompt does not expect a cancel option");

        public TaskPromptEventArgs(Action confirmed, string instructions, string buttonText)
        {
            ConfirmButtonText = buttonText;
            Instructions = instructions;
            OnConfirmed = confirmed;
        }

        /// <summary>
        /// Chains through the four-argument cancel constructor, which sets OnCancel and shows the
        /// cancel button, and then replaces the cancel text.
        /// </summary>
        public TaskPromptEventArgs(Action confirmed, string instructions, string buttonText, Action cancelAction,
            string cancelText) : this(confirmed, instructions, buttonText, cancelAction)
        {
            CancelButtonText = cancelText;
        }

        public TaskPromptEventArgs(Action<string> sendValue, string instructions, string buttonText)
        {
            ConfirmButtonText = buttonText;
            Instructions = instructions;
            OnSendValue = sendValue;
            // Marks the prompt as text entry, which makes TextEntryVisibility return Visible.
            StringInput = true;
        }

        //This constructor is to link a value input to a button
        public TaskPromptEventArgs(Action<string> sendValue, string instructions, string buttonText,
            Action cancelAction, string cancelText, bool showCancel) :
            this(sendValue, instructions, buttonText)
        {
            CancelButtonText = cancelText;
            OnCancel = cancelAction;
            // The caller decides whether cancel shows, unlike the Action cancel constructor, which
            // always shows it.
            CancelButtonVisible = showCancel;
        }

        public TaskPromptEventArgs(Action confirmed, string instructions, string buttonText, Action cancelAction) :
            this(confirmed, instructions, buttonText)
        {
            OnCancel = cancelAction;
            CancelButtonVisible = true;
        }

        //This constructor is to link a value input to a button
        public TaskPromptEventArgs(Action<string> sendValue, string instructions, string buttonText,
            Action cancelAction, bool showConfirm, bool showCancel, Key confirmKey) :
            this(sendValue, instructions, buttonText)
        {
            // Lets a text-entry prompt hide its confirm button, for example when ConfirmKey alone
            // submits the value.
            ConfirmButtonVisible = showConfirm;
            CancelButtonVisible = showCancel;
            OnCancel = cancelAction;
            ConfirmKey = confirmKey;
        }

        /// <summary>
        /// Copies the display settings from other and takes a new value callback; OnConfirmed and
        /// OnCancel are not copied and keep their defaults.
        /// </summary>
        public TaskPromptEventArgs(Action<string> sendValue, TaskPromptEventArgs other)
        {
            OnSendValue = sendValue;
            ConfirmButtonText = other.ConfirmButtonText;
            ConfirmButtonVisible = other.ConfirmButtonVisible;
            CancelButtonText = other.CancelButtonText;
            CancelButtonVisible = other.CancelButtonVisible;
            Instructions = other.Instructions;
            StringInput = other.StringInput;
            ConfirmKey = other.ConfirmKey;
        }


        public bool CancelButtonVisible { get; set; }

        /// <summary>
        /// Private, so only the constructors set it; bindings read ConfirmButtonVisibility instead.
        /// </summary>
        private bool ConfirmButtonVisible
        {
            get { return _confirmButtonVisible; }
            set { _confirmButtonVisible = value; }
        }

        /// <summary>
        /// Collapsed, unlike Hidden, leaves no layout space for the button when it is not shown.
        /// </summary>
        public Visibility ConfirmButtonVisibility
        {
            get
            {
                if (_confirmButtonVisible)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility CancelButtonVisibility
        {
            get { return CancelButtonVisible ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility TextEntryVisibility
        {
            get { return StringInput ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool StringInput { get; set; }
    }
}
