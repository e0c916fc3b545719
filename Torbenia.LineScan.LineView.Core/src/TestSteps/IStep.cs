using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    /// <summary>
    /// What the sequencer, the reports and the Hub Functional page see of a step or a check
    /// (StepBase and PassCheck).
    /// </summary>
    public interface IStep : INotifyPropertyChanged
    {
        event TaskPromptEvent TaskPrompt;

        Task<bool> Run();
        void Reset();

        TestStatus Status { get; }
        bool Passing { get; }
        string Name { get; }
        GlobalParseString NameBase { get; }
        GlobalParseString NameSpace { get; }
        GlobalParseString ShortDescription { get; }
        GlobalParseString LongDescription { get; }
        bool Visible { get; }
        bool ContinueOnFail { get; }
        bool RunIfParentFailed { get; }
        bool IsRoot { get; set; }
        int NumTries { get; }
        IEnumerable<IStep> SubSteps { get; }
        string StepID { get; }
        string Notes { get; }
        string FailReason { get; }
        IStep RunBeforeRetry { get; }
        IStep RunAfterFail { get; }
        IStep RunAfterPass { get; }
        Tuple<bool, GlobalParseString> ConfirmOnStart { get; }
        Tuple<bool, GlobalParseString> ConfirmOnEnd { get; }
    }

    public enum TestStatus
    {
        Inactive = 0,
        Running,
        Passed,
        Failed,
        Skipped,
        // Set by steps whose result is required; they count as Passed and Failed.
        PassingRequired = Passed,
        FailingRequired = Failed
    }

    public enum ConditionalSplitType
    {
        PROMPT,
        TESTPASS,
        COMPARE_EQUAL
    }
}
