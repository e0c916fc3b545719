// Stand-in for MaterialDesignExtensions, which is not served here: only the members LineView calls.
namespace MaterialDesignExtensions.Model
{
    public interface IStep
    {
        object Header { get; set; }
        object Content { get; set; }
    }

    public class Step : IStep
    {
        public object Header { get; set; }
        public object Content { get; set; }
    }

    public class StepTitleHeader
    {
        public string FirstLevelTitle { get; set; }
        public string SecondLevelTitle { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(SecondLevelTitle) ? FirstLevelTitle : FirstLevelTitle + " - " + SecondLevelTitle;
        }
    }
}
