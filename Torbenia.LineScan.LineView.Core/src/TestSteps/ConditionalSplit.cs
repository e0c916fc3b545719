/*
 * Implements a branching step in which a condition decides whether the affirmative or the
 * alternative child step runs. The split type chosen at construction picks the source of the
 * condition: an operator yes/no prompt, the pass status of a named step found under a root, or
 * textual equality of the first two comma-separated operands. The result of whichever child runs,
 * or ContinueOnFail when there is nothing to run, becomes this step's result and Status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using Prism.Events;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    class ConditionalSplit : StepBase
    {
        /// <summary>
        /// For TESTPASS only: the tree searched at run time and the namespace to find, taken from
        /// the condition string.
        /// </summary>
        private IStep _test_root;
        private string _test_step_name;

        private IStep _affirmative;
        private IStep _alternative;
        private String _condition;

        private ConditionalSplitType _split_type;

        private bool? _value;
        /// <summary>
        /// For COMPARE_EQUAL only; each comma-separated piece of the condition is stored as a
        /// GlobalParseString.
        /// </summary>
        private List<GlobalParseString> _test_operands = new List<GlobalParseString>();

        public ConditionalSplit(XElement element, ConditionalSplitType splitType, string condition, IStep root, IStep affirmative, IStep alternative, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _affirmative = affirmative;
            _alternative = alternative;
            _condition = condition;
            _split_type = splitType;

            // The split type is checked here, so an unsupported type fails when the step is built,
            // not when it runs.
            switch (splitType)
            {
                case ConditionalSplitType.TESTPASS:
                    _test_root = root;
                    _test_step_name = condition;
                    break;

                case ConditionalSplitType.COMPARE_EQUAL:
                    // Example: "a, b,c" gives three operands "a", " b" and "c". Only the first two
                    // are compared, and trimming happens at compare time.
                    foreach (var operand in _condition.Split(','))
                    {
                        _test_operands.Add(operand);
                    }
                    break;
                case ConditionalSplitType.PROMPT:
                    // nothing to store here.
                    break;
                default:
                    throw new InvalidOperationException("Did not specify a proper type for this step");
            }
        }

        public override string FailReason
        {
            get
            {
                if (!Passing) return "Some sub test failed";
                else return null;
            }
        }
        public bool? Value => _value;

        protected override async Task<bool> RunStep()
        {
            bool? checkResult;
            switch (_split_type)
            {
                case ConditionalSplitType.PROMPT:
                    checkResult = await CheckQuestion(_condition);
                    break;
                case ConditionalSplitType.TESTPASS:
                    // The lookup runs on every execution, and a missing step throws out of RunStep
                    // instead of failing quietly.
                    var refStep = FindNameSpace(_test_root, _test_step_name);
                    if (refStep != null)
                    {
                        checkResult = CheckTest(refStep);
                        // The status has already been read into checkResult, so resetting a failed
                        // referenced step does not change this branch's decision.
                        if (refStep.Status == TestStatus.Failed)
                            refStep.Reset();
                    }
                    else
                    {
                        throw new InvalidOperationException("Referenced test (" + _test_step_name +
                                                            ") either doesn't exist or does not come before this check.");
                    }

                    break;
                case ConditionalSplitType.COMPARE_EQUAL:
                    if (_test_operands.Count >= 2)
                    {
                        // Compared after ToString and Trim with ordinal, case-sensitive equality,
                        // so " 5" and "5 " match; fewer than two operands counts as false.
                        var result1 = _test_operands[0].ToString().Trim();
                        var result2 = _test_operands[1].ToString().Trim();
                        checkResult = (result1 == result2);
                    }
                    else
                    {
                        checkResult = false;
                    }
                    break;

                default:
                    checkResult = null;
                    break;

            }
            bool retVal;
            if (checkResult != null)
            {
                if (checkResult.Value)
                {
                    // A missing affirmative child counts as a pass.
                    retVal = _affirmative == null || await _affirmative?.Run();
                }
                else if (_alternative != null)
                {
                    retVal = await _alternative?.Run();
                }
                else
                {
                    // A false condition with no alternative child takes the result from
                    // ContinueOnFail.
                    retVal = ContinueOnFail;
                }
            }
            else
            {
                // Reached when the prompt was not shown, which fails the step without running
                // either child.
                retVal = false;
            }

            Status = retVal ? TestStatus.Passed : TestStatus.Failed;

            return retVal;
        }

        /// <summary>
        /// Returns null when OnTaskPrompt reports the prompt was not shown. Otherwise it waits
        /// until Yes or No completes the task source. A second click leaves the first answer.
        /// </summary>
        private async Task<bool?> CheckQuestion(string question)
        {
            TaskCompletionSource<bool> pauseConfirmed = new TaskCompletionSource<bool>();

            if (OnTaskPrompt(new TaskPromptEventArgs(() => { pauseConfirmed?.TrySetResult(true); }, question, "Yes",
                () => { pauseConfirmed?.TrySetResult(false); }, "No")))
            {
                await pauseConfirmed.Task;
                // The task has already completed after the await, so Result does not block.
                if (pauseConfirmed.Task.Result)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns only true or false, never null; any status other than Passed counts as false.
        /// </summary>
        private bool? CheckTest(IStep step)
        {
            return step.Status == TestStatus.Passed;
        }

        /// <summary>
        /// Lists only the children that exist; the TESTPASS search root is not included.
        /// </summary>
        public override IEnumerable<IStep> SubSteps
        {
            get
            {
                List<IStep> steps = new List<IStep>();
                if (_affirmative != null)
                    steps.Add(_affirmative);
                if (_alternative != null)
                    steps.Add(_alternative);
                return steps;
            }
        }

        /// <summary>
        /// Depth-first search that checks the node itself before its children and returns the first
        /// match, or null when no node has that namespace.
        /// </summary>
        private IStep FindNameSpace(IStep root, string name)
        {
            if ((string)root.NameSpace == name)
                return root;

            foreach (IStep s in root.SubSteps)
            {
                IStep r = FindNameSpace(s, name);
                if (r != null)
                    return r;
            }

            return null;
        }
    }
}
