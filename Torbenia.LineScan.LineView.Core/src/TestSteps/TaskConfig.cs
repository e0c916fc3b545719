/*
 * Reads an XML test configuration, expanding XInclude references, and builds a tree of IStep
 * objects from it. Load applies SetGlobal values and then builds a single root element through
 * MakeTest. MakeTest picks a builder by element name and then calls UpdateStepBase, which sets
 * attributes shared by all steps and builds the optional hook steps. Nesting recurses through
 * GetOptionalStep and MakeSequencerTests back into MakeTest. Builders share _nameSpaceList, which
 * Load resets and which rejects any namespace seen twice, and csvContents, which keeps parsed CSV
 * files across loads; SetGlobal writes into Settings.GlobalValues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.IO;
using Mvp.Xml.XInclude;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.Services;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    /// <summary>
    /// Stateless apart from its static fields, so Load must run to completion before another Load
    /// starts, because both share the namespace registry.
    /// </summary>
    public static class TaskConfig
    {
        /// <summary>
        /// Every step namespace and every value-check namespace registered during the current Load,
        /// so CheckNameSpace can reject duplicates across the whole tree.
        /// </summary>
        private static List<string> _nameSpaceList;

        /// <summary>
        /// Returns the single top-level step, marked IsRoot; throws if the config has no step
        /// element or more than one.
        /// </summary>
        public static IStep Load(string path, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator, AwsService awsService)
        {
            // Fresh registry per load, so namespaces from an earlier configuration don't count as
            // duplicates here.
            _nameSpaceList = new List<string>();
            // XInclude is expanded by the reader before XDocument sees the XML, so included
            // fragments are parsed as if written inline.
            XDocument config = XDocument.Load(new XIncludingReader(XmlReader.Create(path)));

            // Applies the first GlobalValues block before any step is built, so builders that read
            // globals (such as a CSV lookup using ConfigDir) find them even if the block comes
            // after the root step in the file.
            foreach (XElement elem in config.Root.Element("GlobalValues").Elements())
            {
                if (elem.Name == "SetGlobal")
                {
                    SetGlobal(elem);
                }
            }

            var foundRoot = false;
            IStep lastStep = null;
            // Walks the root's children in document order; each GlobalValues block is applied
            // again here, so a later block overwrites keys set by an earlier one.
            foreach (XElement elem in config.Root.Elements())
            {
                if(elem.Name == "GlobalValues")
                {
                    foreach (XElement glbl in elem.Elements())
                    {
                        if (glbl.Name == "SetGlobal")
                        {
                            SetGlobal(glbl);
                        }
                    }
                    // GlobalValues never counts as a step, so any number of these blocks may sit
                    // beside the root.
                    continue;
                }
                // A second step element after the root is rejected; several tests must be wrapped
                // in one StepSequencer.
                if (foundRoot)
                {
                    throw new InvalidOperationException("May only have one root test, did you mean to encapulate tests in a \"StepSequencer\"?");
                }
                // lastStep is null on this first build, so a top-level StepSequencer uses itself
                // as root for its descendants. The first list entry is the built step itself; the
                // rest are its hook steps.
                lastStep = MakeTest(elem, lastStep, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService).FirstOrDefault();
                // MakeTest throws instead of returning an empty list, so once it returns, this
                // check succeeds and the root is fixed.
                if (lastStep != null)
                {
                    lastStep.IsRoot = true;
                    foundRoot = true;
                }
            }

            if(!foundRoot)
            {
                throw new InvalidOperationException("Must specify a root IStep in configuration");
            }

            return lastStep;
        }

        /// <summary>
        /// Builds the sequencer, then its children in order; SequenceSteps holds only the direct
        /// children, while SubSteps also holds the steps from their hooks.
        /// </summary>
        private static StepSequencer MakeStepSequencer(XElement element, IStep root, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator, AwsService awsService)
        {
            var description = Elements.GetAttribute<string>(element, "Description", null);
            var seq = new StepSequencer(element, description, g3lsReportService, eventAggregator);

            // With no enclosing root, this sequencer becomes the root passed to every step built
            // beneath it.
            if (root == null)
                root = seq;

            // Children are built after the sequencer exists, so their namespaces are registered
            // before the sequencer's own namespace is checked in UpdateStepBase.
            var seqTests = MakeSequencerTests(element, root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
            seq.SequenceSteps = seqTests.Item1;
            seq.SubSteps = seqTests.Item2;
            // UpdateStepBase later overrides this if the element also has a Visible attribute.
            seq.Visible = !Elements.GetAttribute<bool>(element, "Hidden", false);

            return seq;
        }

        /// <summary>
        /// Item1 is one entry per child element: the child step itself, in document order. Item2 is
        /// each child followed by its flattened hook steps. For a child A with RunBefore B, Item1
        /// is [A] and Item2 is [A, B].
        /// </summary>
        private static Tuple<List<IStep>, List<IStep>> MakeSequencerTests(XElement testList, IStep root, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator, AwsService awsService)
        {
            var sequenceSteps = new List<IStep>();
            var subSteps = new List<IStep>();
            foreach (var elem in testList.Elements())
            {
                // Every child element must be a recognised step element; any other name, including
                // a stray non-step element, makes MakeTest throw.
                var made = MakeTest(elem, root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
                sequenceSteps.Add(made.First());
                subSteps.AddRange(made);
            }
            return Tuple.Create(sequenceSteps, subSteps);
        }

        /// <summary>
        /// Returns the built step first, followed by every step built for its hooks, recursively
        /// flattened. Only the builder call is wrapped in the try. Errors from UpdateStepBase, such
        /// as a duplicate namespace or a malformed hook, pass through unwrapped at this level but
        /// get wrapped by any enclosing builder.
        /// </summary>
        private static List<IStep> MakeTest(XElement element, IStep root, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator, AwsService awsService)
        {
            StepBase maked;
            try
            {
                // Element names are matched exactly and case-sensitively against this fixed list;
                // the first match wins.
                if (element.Name == "GRPCStep")
                    maked = MakeGRPCStep(element, g3lsGrpcClients, g3lsReportService, eventAggregator);
                else if (element.Name == "GRPCConfigStep")
                    maked = MakeGRPCConfigStep(element, g3lsGrpcClients, g3lsReportService, eventAggregator);
                else if (element.Name == "GRPCConfigWithResultStep")
                    maked = MakeGRPCConfigWithResultStep(element, g3lsGrpcClients, g3lsReportService, eventAggregator);
                else if (element.Name == "ExecutableStep")
                    maked = MakeExecutableStep(element, g3lsReportService, eventAggregator);
                else if (element.Name == "GetTextInput")
                    maked = MakeGetTextInput(element, g3lsReportService, awsService, eventAggregator);
                else if (element.Name == "InternalStep")
                    maked = MakeInternalStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
                else if (element.Name == "StepSequencer")
                    maked = MakeStepSequencer(element, root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
                else if (element.Name == "ConditionalSplit")
                    maked = MakeConditionalSplit(element, root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
                else if (element.Name == "Always")
                    maked = MakeAlways(element, g3lsReportService, eventAggregator);
                else if (element.Name == "SetLedsToTestSTateStep")
                    maked = MakeSetLedsToTestSTateStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
                else if (element.Name == "TransferBootLogsStep")
                    maked = MakeTransferBootLogsStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
                else if (element.Name == "CheckBootFailuresStep")
                    maked = MakeCheckBootFailuresStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
                else if (element.Name == "AllCamerasCompareStep")
                    maked = MakeAllCamerasCompareStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
                else if (element.Name == "SetHubManufacturingInfo")
                    maked = MakeSetHubManufacturingInfoStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
                else if (element.Name == "VerifyHubManufacturingInfo")
                    maked = MakeVerifyHubManufacturingInfoStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
                else
                    throw new InvalidOperationException(string.Format("Element {0} does not describe a recognized IStep", element.Name));
            }
            catch (Exception e)
            {
                // Nested builders throw through here once per level, so an error deep in a
                // sequence arrives as a chain of "Exception making test on ..." messages,
                // outermost element first, with the full inner exception text appended.
                throw new InvalidOperationException(String.Format("Exception making test on {0} - Exception = ", element.Name) + e.ToString());
            }

            var addToSteps = new List<IStep>();
            // Every builder either returns a new step or throws; the null branch only guards
            // against a builder returning null.
            if (maked != null)
            {
                addToSteps.Add(maked);
                // Common attributes and hooks are applied after the type-specific builder, so
                // values set here win over the same settings made by the builder.
                addToSteps.AddRange(UpdateStepBase(element, maked, root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService));
            }
            else
            {
                throw new InvalidOperationException(String.Format("Exception Error building test on {0}", element.Name));
            }
            return addToSteps;
        }

        /// <summary>
        /// Pass defaults to true when the attribute is absent.
        /// </summary>
        private static Always MakeAlways(XElement element, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
        {
            var pass = Elements.GetAttribute<bool>(element, "Pass", true);
            return new Always(element, pass, g3lsReportService, eventAggregator);
        }

        /// <summary>
        /// Both branch steps are optional, and each one is built from a wrapper element that holds
        /// exactly one step. Condition and SplitType are required child elements.
        /// </summary>
        private static ConditionalSplit MakeConditionalSplit(XElement element, IStep root, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator, AwsService awsService)
        {
            string condition;
            ConditionalSplitType splitType;
            IStep onTrue = null;
            IStep onFalse = null;
            // Branches are built before Condition and SplitType are checked, so an error inside a
            // branch is reported ahead of a missing condition. Only the branch step itself is
            // kept; its hook steps are built but not returned to any caller.
            onTrue = GetOptionalStep(element, "RunWhenTrue", root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService)?.First();
            onFalse = GetOptionalStep(element, "RunWhenFalse", root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService)?.First();

            XElement conditionElem;
            if ((conditionElem = element.Element("Condition")) != null)
            {
                condition = Elements.GetElementText(conditionElem);
            }
            else
            {
                throw new ArgumentException("Must specify a condition");
            }
            // conditionElem is reused here to hold the SplitType element.
            if ((conditionElem = element.Element("SplitType")) != null)
            {
                var val = Elements.GetElementText(conditionElem);
                // The split type text is matched exactly: "Question" maps to PROMPT, "Pass" to
                // TESTPASS and "CompareEqual" to COMPARE_EQUAL; any other text, including a
                // different case, throws.
                if (val == "Question")
                {
                    splitType = ConditionalSplitType.PROMPT;
                }
                else if (val == "Pass")
                {
                    splitType = ConditionalSplitType.TESTPASS;
                }
                else if (val == "CompareEqual")
                {
                    splitType = ConditionalSplitType.COMPARE_EQUAL;
                }
                else
                {
                    throw new ArgumentException("Split type " + val + " is not an acceptable value");
                }
            }
            else
            {
                throw new ArgumentException("Must specify a split type");
            }
            // The current root is passed through, which is null when the split is the top-level
            // element.
            return new ConditionalSplit(element, splitType, condition, root, onTrue, onFalse, g3lsReportService, eventAggregator);
        }

        /// <summary>
        /// Builds a gRPC call step. Call is required; NewValues, ValueChecks and Target are
        /// optional, and Target defaults to RADAR.
        /// </summary>
        private static GRPCStep MakeGRPCStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
        {
            string call;
            Dictionary<string, GlobalParseString> newValues;
            Dictionary<string, PassCheck> checks;
            Regex resultRegex;
            GRPCStep.GRPCTarget target;

            XElement funcElem;
            if ((funcElem = element.Element("Call")) != null)
            {
                call = Elements.GetElementText(funcElem);
            }
            else
            {
                throw new InvalidOperationException("No call provided for GRPCStep");
            }

            // Each Property takes its value from the Value attribute, or from the element text
            // when that attribute is absent. Property names must be unique, because Dictionary.Add
            // throws on a repeated key.
            if ((funcElem = element.Element("NewValues")) != null)
            {
                newValues = new Dictionary<string, GlobalParseString>();
                foreach (var elem in funcElem.Elements())
                {
                    if (elem.Name == "Property")
                    {
                        var valName = Elements.GetAttribute<string>(elem, "Name");
                        GlobalParseString value = Elements.GetAttribute<string>(elem, "Value", null);
                        if (value == null || (string)value == null)
                        {
                            value = Elements.GetElementText(elem);
                        }
                        newValues.Add(valName, value);
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format("{0} is not a valid PassCheck option", elem.Name));
                    }
                }
            }
            else
            {
                newValues = new Dictionary<string, GlobalParseString>();
            }

            // Stays null unless the ValueChecks element carries a Regex attribute.
            resultRegex = null;
            if ((funcElem = element.Element("ValueChecks")) != null)
            {
                // Check namespaces are built from the NameSpace attribute, not the NameSpace child
                // element that UpdateStepBase prefers. With NameSpace="Radar" and a check named
                // Temp, the check registers "Radar.Temp".
                var nameSpace = Elements.GetAttribute<GlobalParseString>(element, "NameSpace");
                checks = BuildPassChecks(funcElem, nameSpace, out resultRegex, g3lsReportService);
            }
            else
            {
                checks = new Dictionary<string, PassCheck>();
            }

            var targetStr = Elements.GetAttribute<string>(element, "Target", "RADAR");
            try
            {
                // This Enum.Parse overload is case-sensitive, so the attribute must match the enum
                // member's spelling exactly.
                target = (GRPCStep.GRPCTarget)Enum.Parse(typeof(GRPCStep.GRPCTarget), targetStr);
            }
            catch (Exception)
            {
                throw new ArgumentException("GRPCStep does not support target \"" + targetStr + "\"");
            }

            // ShortDescription defaults to an empty string; Hidden="true" makes the step invisible
            // unless a Visible attribute overrides it later.
            var step = new GRPCStep(element, call, newValues, checks, resultRegex, target, g3lsGrpcClients, g3lsReportService, eventAggregator)
            {
                ShortDescription = (GlobalParseString)Elements.GetAttribute<string>(element, "Description", ""),
                Visible = !Elements.GetAttribute<bool>(element, "Hidden", false)
            };
            return step;
        }

        /// <summary>
        /// Builds a configuration step. SetCall is required, GetCall is optional and stays null
        /// when absent, and Target defaults to HUB.
        /// </summary>
        private static GRPCConfigStep MakeGRPCConfigStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
        {
            string getCall;
            string setCall;
            Dictionary<string, GlobalParseString> newValues;

            XElement funcElem;
            if ((funcElem = element.Element("GetCall")) != null)
            {
                getCall = Elements.GetElementText(funcElem);
            }
            else
            {
                getCall = null;
            }

            if ((funcElem = element.Element("SetCall")) != null)
            {
                setCall = Elements.GetElementText(funcElem);
            }
            else
            {
                throw new InvalidOperationException("No SetCall provided for GRPCConfigStep");
            }

            // Same Property rules as for GRPCStep: the Value attribute is used first, the element
            // text is the fallback, and names must be unique.
            if ((funcElem = element.Element("NewValues")) != null)
            {
                newValues = new Dictionary<string, GlobalParseString>();
                foreach (var elem in funcElem.Elements())
                {
                    if (elem.Name == "Property")
                    {
                        var valName = Elements.GetAttribute<string>(elem, "Name");
                        GlobalParseString value = Elements.GetAttribute<string>(elem, "Value", null);
                        if (value == null || (string)value == null)
                        {
                            value = Elements.GetElementText(elem);
                        }
                        newValues.Add(valName, value);
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format("{0} is not a valid PassCheck option", elem.Name));
                    }
                }
            }
            else
            {
                newValues = new Dictionary<string, GlobalParseString>();
            }

            // The only difference from MakeGRPCConfigWithResultStep is this default target.
            var targetStr = Elements.GetAttribute<string>(element, "Target", "HUB");
            GRPCConfigStep.GRPCTarget target;
            try
            {
                target = (GRPCConfigStep.GRPCTarget)Enum.Parse(typeof(GRPCStep.GRPCTarget), targetStr);
            }
            catch (Exception)
            {
                throw new ArgumentException("GRPCStep does not support target \"" + targetStr + "\"");
            }

            var step = new GRPCConfigStep(element, getCall, setCall, newValues, target, g3lsGrpcClients, g3lsReportService, eventAggregator)
            {
                ShortDescription = (GlobalParseString)Elements.GetAttribute<string>(element, "Description", ""),
                Visible = !Elements.GetAttribute<bool>(element, "Hidden", false)
            };
            return step;
        }

        /// <summary>
        /// Builds the same GRPCConfigStep type with the same rules as MakeGRPCConfigStep, except
        /// that Target defaults to RADAR.
        /// </summary>
        private static GRPCConfigStep MakeGRPCConfigWithResultStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
        {
            string getCall;
            string setCall;
            Dictionary<string, GlobalParseString> newValues;

            XElement funcElem;
            if ((funcElem = element.Element("GetCall")) != null)
            {
                getCall = Elements.GetElementText(funcElem);
            }
            else
            {
                getCall = null;
            }

            if ((funcElem = element.Element("SetCall")) != null)
            {
                setCall = Elements.GetElementText(funcElem);
            }
            else
            {
                throw new InvalidOperationException("No SetCall provided for GRPCConfigStep");
            }

            if ((funcElem = element.Element("NewValues")) != null)
            {
                newValues = new Dictionary<string, GlobalParseString>();
                foreach (var elem in funcElem.Elements())
                {
                    if (elem.Name == "Property")
                    {
                        var valName = Elements.GetAttribute<string>(elem, "Name");
                        GlobalParseString value = Elements.GetAttribute<string>(elem, "Value", null);
                        if (value == null || (string)value == null)
                        {
                            value = Elements.GetElementText(elem);
                        }
                        newValues.Add(valName, value);
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format("{0} is not a valid PassCheck option", elem.Name));
                    }
                }
            }
            else
            {
                newValues = new Dictionary<string, GlobalParseString>();
            }

            var targetStr = Elements.GetAttribute<string>(element, "Target", "RADAR");
            GRPCConfigStep.GRPCTarget target;
            try
            {
                target = (GRPCConfigStep.GRPCTarget)Enum.Parse(typeof(GRPCStep.GRPCTarget), targetStr);
            }
            catch (Exception)
            {
                throw new ArgumentException("GRPCStep does not support target \"" + targetStr + "\"");
            }

            var step = new GRPCConfigStep(element, getCall, setCall, newValues, target, g3lsGrpcClients, g3lsReportService, eventAggregator)
            {
                ShortDescription = (GlobalParseString)Elements.GetAttribute<string>(element, "Description", ""),
                Visible = !Elements.GetAttribute<bool>(element, "Hidden", false)
            };
            return step;
        }

        /// <summary>
        /// Builds a step that runs an external command. Command is required; Arguments,
        /// WaitOnStart, WaitOnStop and one of ValueChecks or JSONChecks are optional.
        /// </summary>
        private static ExecutableStep MakeExecutableStep(XElement element, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
        {
            string exec;
            string args = "";
            XElement funcElem;
            if ((funcElem = element.Element("Command")) != null)
            {
                exec = Elements.GetElementText(funcElem);
            }
            else
            {
                throw new InvalidOperationException("No command provided for ExecutableStep");
            }
            if ((funcElem = element.Element("Arguments")) != null)
            {
                // Arguments get a leading space. For example, Arguments "-v x" gives " -v x", and
                // an absent element leaves an empty string.
                args += " " + Elements.GetElementText(funcElem);
            }

            var step = new ExecutableStep(element, exec, args, g3lsReportService, eventAggregator);
            step.ShortDescription = Elements.GetAttribute<string>(element, "Description", "");
            step.Visible = !Elements.GetAttribute<bool>(element, "Hidden", false);
            // Defaults to ignoring the command's return value unless IgnoreReturn="false" is
            // given.
            step.IgnoreReturn = Elements.GetAttribute<bool>(element, "IgnoreReturn", true);
            step.SupportsKill = Elements.GetAttribute<bool>(element, "SupportsKill", false);

            // UpdateStepBase sets the same WaitOnStart and WaitOnStop values again for every step
            // type.
            if ((funcElem = element.Element("WaitOnStart")) != null)
            {
                step.ConfirmOnStart = new Tuple<bool, GlobalParseString>(true, Elements.GetElementText(funcElem));
            }
            if ((funcElem = element.Element("WaitOnStop")) != null)
            {
                step.ConfirmOnEnd = new Tuple<bool, GlobalParseString>(true, Elements.GetElementText(funcElem));
            }

            // Read once and used as the prefix for either kind of check, so check namespaces come
            // out as "<NameSpace>.<check Name>".
            var nameSpace = Elements.GetAttribute<GlobalParseString>(element, "NameSpace");
            // ValueChecks takes priority; JSONChecks is read only when ValueChecks is absent.
            if ((funcElem = element.Element("ValueChecks")) != null)
            {
                Regex regex;
                step.TestValueChecks = BuildPassChecks(funcElem, nameSpace, out regex, g3lsReportService);
                // A null regex leaves any TestValueRegex already set on the step untouched.
                if (regex != null)
                    step.TestValueRegex = regex;
            }
            else if ( (funcElem = element.Element("JSONChecks")) != null)
            {
                // For JSON checks the regex attribute is read but not kept; only ParseJSON and the
                // checks are set.
                step.ParseJSON = true;
                Regex regex;
                step.TestValueChecks = BuildPassChecks(funcElem, nameSpace, out regex, g3lsReportService);
            }

            return step;
        }

        /// <summary>
        /// Key, NameSpace and Regex attributes are read with no default; the Regex attribute is
        /// compiled here, so an invalid pattern fails during load.
        /// </summary>
        private static GetTextInput MakeGetTextInput(XElement element, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
        {
            var key = Elements.GetAttribute<string>(element, "Key");
            var nameSpace = Elements.GetAttribute<string>(element, "NameSpace");
            var regex = new Regex(Elements.GetAttribute<string>(element, "Regex"));

            // Description defaults to "Get " plus the key, so Key="Serial" gives "Get Serial".
            // KeepAfterReset defaults to false.
            var step = new GetTextInput(element, key, nameSpace, Elements.GetAttribute<string>(element, "Description", "Get " + key), g3lsReportService, awsService, eventAggregator, regex)
            {
                KeepAfterReset = Elements.GetAttribute<bool>(element, "KeepAfterReset", false)
            };
            return step;
        }

        /// <summary>
        /// These builders pass the element straight to the step constructor, which reads any
        /// further settings itself.
        /// </summary>
        private static InternalStep MakeInternalStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
        {
            return new InternalStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
        }

        private static SetLedsToTestStateStep MakeSetLedsToTestSTateStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
        {
            return new SetLedsToTestStateStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
        }

        private static TransferBootLogsStep MakeTransferBootLogsStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
        {
            return new TransferBootLogsStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
        }
        private static CheckBootFailuresStep MakeCheckBootFailuresStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
        {
            return new CheckBootFailuresStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
        }

        private static AllCamerasCompareStep MakeAllCamerasCompareStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
        {
            return new AllCamerasCompareStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
        }

        private static SetHubManufacturingInfoStep MakeSetHubManufacturingInfoStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
        {
            return new SetHubManufacturingInfoStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
        }

        private static VerifyHubManufacturingInfoStep MakeVerifyHubManufacturingInfoStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
        {
            return new VerifyHubManufacturingInfoStep(element, g3lsGrpcClients, g3lsReportService, awsService, eventAggregator);
        }

        /// <summary>
        /// Key is read with no default. A repeated key overwrites the earlier value.
        /// </summary>
        private static void SetGlobal(XElement element)
        {
            string key = Elements.GetAttribute<string>(element, "Key");
            // Concatenates the XML text of every child node, so nested markup is kept. For
            // example, x<b/>y becomes "x<b />y", and text nodes come back XML-escaped, with & as
            // "&amp;".
            GlobalParseString value = string.Concat(element.Nodes().Select(t => t.ToString()));

            Settings.GlobalValues[key] = value;
        }

        /// <summary>
        /// Returns the checks keyed by their Name, and outputs the Regex attribute of the checks
        /// element, which is null when the attribute is absent. Each check child must be Boolean,
        /// MinMax or String; any other name throws.
        /// </summary>
        private static Dictionary<string, PassCheck> BuildPassChecks(XElement checksElem, GlobalParseString nameBase, out Regex regex, G3lsReportService g3lsReportService)
        {
            var checks = new Dictionary<string, PassCheck>();
            regex = Elements.GetAttribute<Regex>(checksElem, "Regex", null);
            foreach (var elem in checksElem.Elements())
            {
                PassCheck passCheck;
                string name;
                if (elem.Name == "Boolean")
                {
                    passCheck = MakeBooleanCheck(elem, nameBase, g3lsReportService, out name);
                }
                else if (elem.Name == "MinMax")
                {
                    passCheck = MakeMinMaxCheck(elem, nameBase, g3lsReportService, out name);
                }
                else if (elem.Name == "String")
                {
                    passCheck = MakeStringCheck(elem, nameBase, g3lsReportService, out name);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("{0} is not a valid PassCheck option", elem.Name));
                }

                // These attributes apply to every check kind: SaveGlobalValue defaults to false,
                // GlobalAlias to null, and Id has no default.
                passCheck.SaveGlobalValue = Elements.GetAttribute<bool>(elem, "SaveGlobalValue", false);
                passCheck.GlobalAlias = Elements.GetAttribute<string>(elem, "GlobalAlias", null);
                passCheck.StepID = Elements.GetAttribute<string>(elem, "Id");
                // Check names must be unique within one checks element, because Dictionary.Add
                // throws on a repeated Name.
                checks.Add(name, passCheck);
            }

            return checks;
        }

        /// <summary>
        /// Expects gives the required boolean. Required defaults to true, so the check is optional
        /// only when Required="false".
        /// </summary>
        private static BooleanCheck MakeBooleanCheck(XElement element, GlobalParseString nameBase, G3lsReportService g3lsReportService, out string name)
        {
            name = Elements.GetAttribute<string>(element, "Name");
            bool isTrue = Elements.GetAttribute<bool>(element, "Expects");
            bool optional = !Elements.GetAttribute<bool>(element, "Required", true);
            // nameBase + "." + name, registered in the same registry as step namespaces, so a
            // check may not share its full name with any step or other check in the load.
            GlobalParseString nameSpace = nameBase + (GlobalParseString)"." + (GlobalParseString)name;

            CheckNameSpace(nameSpace);

            return new BooleanCheck(name, nameBase, nameSpace, isTrue, optional, g3lsReportService);
        }

        /// <summary>
        /// Each bound is either a number or a CSV file name. A bound that is absent, or that the
        /// CSV lookup can't find, stays null.
        /// </summary>
        private static MinMaxCheck MakeMinMaxCheck(XElement element, GlobalParseString nameBase, G3lsReportService g3lsReportService, out string name)
        {
            name = Elements.GetAttribute<string>(element, "Name");
            double? min = null;
            double? max = null;

            var minStr = Elements.GetAttribute<string>(element, "min", null);
            // Any value containing ".csv" anywhere is treated as a file name, not a number.
            if (minStr != null && minStr.Contains(".csv"))
            {
               min = GetValueFromCsv(minStr, name, "min");
            }
            else
            {
                min = Elements.GetAttribute<double?>(element, "min", null);
            } 
                    
            var maxStr = Elements.GetAttribute<string>(element, "max", null);
            if (maxStr != null && maxStr.Contains(".csv"))
            {
                max = GetValueFromCsv(maxStr, name, "max");
            }
            else
            {
                max = Elements.GetAttribute<double?>(element, "max", null);
            }
                    
            bool optional = !Elements.GetAttribute<bool>(element, "Required", true);
            GlobalParseString nameSpace = nameBase + (GlobalParseString)"." + (GlobalParseString)name;

            CheckNameSpace(nameSpace);

            // Unlike the other check builders, optional is passed last here.
            return new MinMaxCheck(name, min, max, nameBase, nameSpace, g3lsReportService, optional);
        }

        private static StringCheck MakeStringCheck(XElement element, GlobalParseString nameBase, G3lsReportService g3lsReportService, out string name)
        {
            name = Elements.GetAttribute<string>(element, "Name");
            var requiredValue = Elements.GetAttribute<string>(element, "RequiredValue", "");
            var requiredValueGlobalKey = Elements.GetAttribute<string>(element, "RequiredValueGlobalKey", "");
            bool optional = !Elements.GetAttribute<bool>(element, "Required", true);
            GlobalParseString nameSpace = nameBase + (GlobalParseString)"." + (GlobalParseString)name;

            CheckNameSpace(nameSpace);

            return new StringCheck(name, nameBase, nameSpace, g3lsReportService, requiredValue, requiredValueGlobalKey, optional);
        }

        /// <summary>
        /// Parsed CSV rows keyed by the file name as written in the config, not by full path. They
        /// are kept for the process lifetime, so later loads reuse the first read even if ConfigDir
        /// or the file changes.
        /// </summary>
        private static Dictionary<string, string[][]> csvContents = new Dictionary<string, string[][]>();
        /// <summary>
        /// Looks up one bound in a table with a header row, a name column and one column per bound
        /// and PC. Example: header "Name,min_PC1,max_PC1", row "Temp,10,50" and PcId "PC1". Asking
        /// for Temp and "min" finds row 1 and column 1 and returns 10. Returns null when either the
        /// row or the column is not found.
        /// </summary>
        private static double? GetValueFromCsv(string csvFilename, string fieldName, string valueName)
        {
            // Relative names resolve against the ConfigDir global, so that value must be set
            // before any MinMax check names a CSV file.
            var filePath = Path.Combine((string)Settings.GlobalValues["ConfigDir"], csvFilename);
            string[][] values;
            if(csvContents.ContainsKey(csvFilename))
            {
                values = csvContents[csvFilename];
            }
            else
            {
                var lines = File.ReadAllLines(filePath);
                var rows = new string[lines.Length][];
                for (int i = 0; i < lines.Length; i++)
                {
                    // Splits on plain commas with no quote handling, and trims every cell, so
                    // "Temp , 10" matches "Temp" and "10".
                    var cols = lines[i].Split(',').Select(p => p.Trim()).ToArray();
                    rows[i] = cols;
                }

                csvContents.Add(csvFilename, rows);
                values = rows;
            }
            
            var pcId = Settings.PcId;

            // The row whose first cell matches the check name. Index 0 is the header row, so 0
            // doubles as "not found".
            int rowIndex = 0;
            // Stops at the first row whose name matches, so a later duplicate row is ignored.
            for (int j = 0; j < values.Length; j++)
            {
                if (values[j][0] == fieldName)
                {
                    rowIndex = j;
                    break;
                }
            }

            // The header column that starts with the value name and ends with this PC's id. Index
            // 0 is the name column, so 0 doubles as "not found".
            int columnIndex = 0;
            for (int i = 0; i < values[0].Length; i++)
            {
                var val = values[0][i];
                // The header must start with the value name and end with the PC id, so "min" also
                // matches a header like "minimum_PC1" if that column comes first.
                if (val.StartsWith(valueName) && val.EndsWith(pcId))
                {
                    columnIndex = i;
                    break;
                }
            }

            if (rowIndex > 0 && columnIndex > 0)
            {
                return Convert.ToDouble(values[rowIndex][columnIndex]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the namespace to the registry, or throws if it was already registered in this load.
        /// Because registration happens as steps finish building, the second occurrence in build
        /// order is the one reported.
        /// </summary>
        private static void CheckNameSpace(GlobalParseString nameSpace)
        {
            if (_nameSpaceList.Contains((string)nameSpace))
            {
                throw new ArgumentException((string)((GlobalParseString)"Namespace: " + nameSpace + (GlobalParseString)" is used multiple times."));
            }
            else
            {
                _nameSpaceList.Add((string)nameSpace);
            }
        }

        /// <summary>
        /// Applies the settings shared by every step type and builds its hook steps. Returns the
        /// hook steps, each followed by its own hooks, in the order RunBefore, RunAfter,
        /// RunBeforeRetry, RunAfterFail, RunAfterPass.
        /// </summary>
        private static List<IStep> UpdateStepBase(XElement element, StepBase step, IStep root, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator, AwsService awsService)
        {
            step.StepID = Elements.GetAttribute<string>(element, "Id");
            // Provisional value from the attribute; it is replaced below once the NameSpace child
            // element has also been considered.
            step.NameSpace = Elements.GetAttribute<string>(element, "NameSpace");

            GlobalParseString nameSpace = null;
            XElement nameSpaceElem;
            // A NameSpace child element takes priority over the NameSpace attribute.
            if ((nameSpaceElem = element.Element("NameSpace")) != null)
            {
                nameSpace = Elements.GetElementText(nameSpaceElem);
            }
            else
            {
                nameSpace = Elements.GetAttribute<GlobalParseString>(element, "NameSpace");
            }

            if ((nameSpaceElem = element.Element("WaitOnStart")) != null)
            {
                step.ConfirmOnStart = new Tuple<bool, GlobalParseString>(true, Elements.GetElementText(nameSpaceElem));
            }
            if ((nameSpaceElem = element.Element("WaitOnStop")) != null)
            {
                step.ConfirmOnEnd = new Tuple<bool, GlobalParseString>(true, Elements.GetElementText(nameSpaceElem));
            }

            // Registered after the step's own builder has run, so nested children have already
            // claimed their namespaces by this point.
            CheckNameSpace(nameSpace);
            step.NameSpace = nameSpace;
            // Defaults: one try, each try in a new folder, and no retry after a pass.
            step.NumTries = Elements.GetAttribute<int>(element, "NumTries", 1);
            step.TriesUseNewFolder = Elements.GetAttribute<bool>(element, "TriesUseNewFolder", true);
            step.RetryOnPass = Elements.GetAttribute<bool>(element, "RetryOnPass", false);
            // This runs after every builder, so a Visible attribute, when present, replaces
            // whatever the builder derived from Hidden.
            step.Visible = Elements.GetAttribute<bool>(element, "Visible", step.Visible);

            var subSteps = new List<IStep>();
            List<IStep> run;
            // Each hook element must wrap exactly one step; only that step is attached, but all
            // steps it produced go into the returned list.
            run = GetOptionalStep(element, "RunBefore", root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
            if (run != null)
            {
                subSteps.AddRange(run);
                step.RunBefore = run.First();
            }

            run = GetOptionalStep(element, "RunAfter", root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
            if (run != null)
            {
                subSteps.AddRange(run);
                step.RunAfter = run.First();
            }
            run = GetOptionalStep(element, "RunBeforeRetry", root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
            if (run != null)
            {
                subSteps.AddRange(run);
                step.RunBeforeRetry = run.First();
            }
            run = GetOptionalStep(element, "RunAfterFail", root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
            if (run != null)
            {
                subSteps.AddRange(run);
                step.RunAfterFail = run.First();
            }
            run = GetOptionalStep(element, "RunAfterPass", root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
            if (run != null)
            {
                subSteps.AddRange(run);
                step.RunAfterPass = run.First();
            }
            return subSteps;
        }

        /// <summary>
        /// Returns null when the wrapper element is absent. Otherwise builds the single step inside
        /// it, using the same root as the parent.
        /// </summary>
        private static List<IStep> GetOptionalStep(XElement parent, string elementName, IStep root, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator, AwsService awsService)
        {
            XElement optional;
            if ((optional = parent.Element(elementName)) != null)
            {
                // An empty wrapper or one with two or more steps throws;
                // <RunAfter><A/><B/></RunAfter> fails with a count of 2. The message names the
                // parent element, not the wrapper.
                if (optional.Elements().Count() == 1)
                {
                    return MakeTest(optional.Elements().First(), root, g3lsGrpcClients, g3lsReportService, eventAggregator, awsService);
                }
                else
                {
                    throw new InvalidOperationException(String.Format("Element: {0} must have exactly one test description, have {1}", parent.Name, optional.Elements().Count()));
                }
            }
            return null;
        }
    }
}
