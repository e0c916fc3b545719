/*
 * Runs child steps in order and combines their results according to the OperationType attribute.
 * With ALL it runs every step and fails if any fails, with AND it stops at the first failure, and
 * with OR it stops at the first pass and fails if none passes. Failures set the "HaveFailures"
 * global value. Child task prompts are relayed through the sequencer's own prompt event. A root
 * sequencer publishes scroll offsets as its steps advance. Once cancellation is requested, only
 * steps marked RunIfParentFailed still run, and the sequencer ends as Failed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using Torbenia.LineScan.LineView.Core.Events;
using Prism.Events;
using Prism.Ioc;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class StepSequencer : StepBase
    {
        private enum OperationType
        {
            ALL,
            AND,
            OR
        }

        private OperationType _operationType;

        private IEnumerable<IStep> _sequence_steps = new List<IStep>();

        public StepSequencer(XElement element, string description, G3lsReportService g3lsReportService,
            IEventAggregator eventAggregator) : base(element, g3lsReportService, eventAggregator)
        {
            // The sequencer reads its mode from the element's OperationType attribute and uses ALL
            // when the attribute is missing.
            _operationType =
                Elements.GetAttribute(element, "OperationType", OperationType.ALL);
            ShortDescription = (GlobalParseString)(description ?? "This is a sequence of steps that will run");
        }

        public virtual IEnumerable<IStep> SequenceSteps
        {
            get { return _sequence_steps; }
            set
            {
                if (_sequence_steps != value)
                {
                    _sequence_steps = value;
                }
            }
        }

        public override string FailReason
        {
            get
            {
                // Cancellation takes priority over sub-step failures when choosing the message.
                if (!_cancellationToken.IsCancellationRequested)
                {
                    if (!Passing)
                    {
                        return "Some sub task failed for this sequencer.";
                    }

                    return null;
                }
                else
                {
                    return "Cancelled: Stop button pressed or LM unplugged";
                }
            }
        }


        protected override async Task<bool> RunStep()
        {
            // ALL and AND start as passing and are cleared by a failure; OR starts as failing and
            // is set only by a pass, so an OR whose steps all fail ends as Failed.
            bool passing = _operationType != OperationType.OR;

            Status = TestStatus.Running;

            // A root sequencer adds 50 for each visible child, so three visible children give an
            // offset of 150.
            double scrollOffset = 0;
            if (IsRoot)
            {
                _eventAggregator.GetEvent<HubFunctionalPageScrollEvent>().Publish(scrollOffset);
            }

            if (SubSteps != null)
            {
                foreach (var step in SequenceSteps)
                {
                    // Removing the handler before adding it keeps repeated runs from attaching it
                    // twice to the same child.
                    step.TaskPrompt -= TaskPromptHandler;
                    step.TaskPrompt += TaskPromptHandler;
                    if (step.Visible && IsRoot)
                    {
                        scrollOffset += 50;
                    }

                    // After cancellation, steps without RunIfParentFailed are skipped, but the
                    // loop still visits them.
                    if (!_cancellationToken.IsCancellationRequested || step.RunIfParentFailed)
                    {
                        if (!await step.Run())
                        {
                            // ALL records the failure and carries on with the remaining steps.
                            if (_operationType == OperationType.ALL)
                            {
                                passing = false;
                                Settings.GlobalValues["HaveFailures"] = (GlobalParseString)"true";
                            }
                            else if (_operationType == OperationType.AND)
                            {
                                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL,
                                    $"{NameSpace} StepSequencer 'AND' terminated at first FAIL");
                                Settings.GlobalValues["HaveFailures"] = (GlobalParseString)"true";
                                passing = false;
                                break;
                            }
                        }
                        else if (_operationType == OperationType.OR)
                        {
                            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL,
                                $"{NameSpace} StepSequencer 'OR' terminated at first PASS");
                            // A passing OR sets HaveFailures from _hadFailures, not "true".
                            Settings.GlobalValues["HaveFailures"] = (GlobalParseString)_hadFailures;
                            passing = true;
                            break;
                        }

                        // The scroll event is published after each child that runs, and only when
                        // this sequencer is root and visible.
                        if (Visible && IsRoot)
                        {
                            _eventAggregator.GetEvent<HubFunctionalPageScrollEvent>().Publish(scrollOffset);
                        }
                    }
                }
            }

            // A cancelled run fails, whatever its steps returned.
            Status = (passing && !_cancellationToken.IsCancellationRequested)
                ? TestStatus.Passed
                : TestStatus.Failed;
            if (Visible && IsRoot)
            {
                _eventAggregator.GetEvent<HubFunctionalPageScrollEvent>().Publish(scrollOffset);
            }
            
            // Returns the Passing property rather than the local flag.
            return Passing;
        }

        /// <summary>
        /// Forwards the child's prompt arguments unchanged, so listeners on this sequencer also see
        /// nested prompts.
        /// </summary>
        private void TaskPromptHandler(object sender, TaskPromptEventArgs args)
        {
            OnTaskPrompt(args);
        }
    }
}
