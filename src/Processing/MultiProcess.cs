/*
 * Splits one job into weighted sub-jobs and merges their progress into the held callback. Sub-jobs
 * are added first, and each gets an Id equal to its list index. BeginProcess then picks a strategy
 * from the type given at construction and marks the object as processing; for sequential types the
 * worker asks NextProcess for each sub-job in turn. Every sub-job report arrives in
 * singleProgress_PercentCallBack, where the strategy maps it onto 0..100 and the result goes to
 * SendPercentCallBack. Sub-job text, messages and cancel checks are wired to the held callback,
 * and EndProcess, under a lock shared with report forwarding, stops forwarding and completes the
 * held callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Quest.Shared.Processing
{
    public sealed class MultiProcess : ClassWithCallBack
    {
        private readonly MultiProcessTypes m_type = MultiProcessTypes.StepByStep;
        /// <summary>
        /// Null until InitProcessList or the first add; Clear sets it back to null.
        /// </summary>
        private List<SingleProcess> m_processes;

        /// <summary>
        /// Processing from strategy creation until EndProcess; reports are ignored in any other
        /// state.
        /// </summary>
        private MultiProcessStatuses m_status = MultiProcessStatuses.None;
        private CallBackStrategy m_strategy;
        /// <summary>
        /// Shared by EndProcess and report forwarding, so a late sub-job report cannot be sent
        /// after the end.
        /// </summary>
        private readonly object m_parallelSyncObj = new object();

        public MultiProcess(MultiProcessTypes type) : this(type, null) { }

        public MultiProcess(MultiProcessTypes type, ICallBack callBack) : base(callBack)
        {
            m_type = type;
        }

        /// <summary>
        /// The index is the value that AddProcess returned.
        /// </summary>
        public ICallBack this[int index]
        {
            [DebuggerStepThrough]
            get
            {
                return m_processes[index].CallBack;
            }
        }

        public void InitProcessList(int capacity)
        {
            // Refused while processing; at other times any earlier sub-jobs are dropped along with
            // the old list.
            if (m_status == MultiProcessStatuses.Processing)
            {
                throw new ApplicationException("Can't use this method. MultiProcess already started.");
            }
            m_processes = new List<SingleProcess>(capacity);
        }

        public int AddProcess()
        {
            return AddProcess(1);
        }

        public int AddProcess(int processWeightOrPercentLimit)
        {
            if (m_processes == null)
            {
                InitProcessList(1);
            }

            // The Id is the current count, so it always equals the index the process gets in the
            // list, and the strategies look sub-jobs up by Id in that list.
            var process = new SingleProcess(m_processes.Count, processWeightOrPercentLimit);

            process.InternalCallBack += singleProgress_PercentCallBack;
            // Canceling the outer job is what cancels each sub-job: the sub-job's cancel check
            // asks the held callback's IsAborted.
            process.CallBack.ProcessCancel = CallBackProcessCancel;
            process.TextCallBack += CallBack.OnTextCallBack;
            process.MessageCallBack += CallBack.OnMessageCallBack;
            m_processes.Add(process);

            return m_processes.Count - 1;
        }

        public void AddProcesses(int count)
        {
            // A count of zero or less adds nothing.
            for (int i = 0; i < count; i++)
            {
                AddProcess();
            }
        }

        public void AddRangeProcess(params int[] processWeightOrPercentLimits)
        {
            if (processWeightOrPercentLimits.Length == 0)
            {
                return;
            }
            if (m_processes == null)
            {
                // Only a missing list gets this capacity; an existing list is appended to.
                InitProcessList(processWeightOrPercentLimits.Length);
            }
            for (int i = 0; i < processWeightOrPercentLimits.Length; i++)
            {
                AddProcess(processWeightOrPercentLimits[i]);
            }
        }

        public override void BeginProcess()
        {
            // The held callback is reset before the strategy is built, so with no sub-jobs it is
            // reset first and then GetStrategy throws.
            base.BeginProcess();
            m_strategy = GetStrategy();
        }

        public ICallBack NextProcess()
        {
            // Built here if BeginProcess was skipped, which also sets the status to processing.
            // The Parallel strategy keeps the base NextProcess, so for that type this call throws
            // NotSupportedException.
            if (m_strategy == null)
            {
                m_strategy = GetStrategy();
            }
            if (m_strategy.NextProcess())
            {
                return m_strategy.CurrentProcess;
            }
            // Null once the last sub-job has been handed out.
            return null;
        }

        public override void EndProcess()
        {
            lock (m_parallelSyncObj)
            {
                m_status = MultiProcessStatuses.None;
                m_strategy = null;
                base.EndProcess();
            }
        }

        public void Clear()
        {
            // The status is left as it was, so Clear while processing still blocks
            // InitProcessList.
            m_processes = null;
            m_strategy = null;
        }

        private bool CallBackProcessCancel()
        {
            // CallBack here is the inherited property, the held callback, not the type.
            return CallBack.IsAborted;
        }

        private CallBackStrategy GetStrategy()
        {
            if (m_processes == null || m_processes.Count == 0)
            {
                throw new ApplicationException("Initialize and add processes before use multi process");
            }

            // The status is set after validation, so an empty list leaves the object open to
            // AddProcess.
            m_status = MultiProcessStatuses.Processing;

            switch (m_type)
            {
                case MultiProcessTypes.Parallel:
                    return new Parallel(m_processes);
                case MultiProcessTypes.StepByStep:
                    return new StepByStep(m_processes);
                case MultiProcessTypes.StepByStepPercentLimit:
                    return new StepByStepPercentLimit(m_processes);
                default:
                    throw new ApplicationException("Wrong logical branch.");
            }
        }

        internal class InternalPercentCallBackEventArgs : CallBackEventArgs
        {
            private readonly int m_id = -1;

            public InternalPercentCallBackEventArgs(int processId, int percent)
                : base(percent)
            {
                m_id = processId;
            }

            public int Id
            {
                [DebuggerStepThrough]
                get
                {
                    return m_id;
                }
            }

        }

        private void singleProgress_PercentCallBack(object sender, InternalPercentCallBackEventArgs e)
        {
            // The type name is written in full because CallBack alone means the inherited
            // property. Reports stop once the outer job reads 100 or is not processing.
            if (CurrentPercent == Quest.Shared.Processing.CallBack.DefaultRightBorder || m_status == MultiProcessStatuses.None)
            {
                return;
            }

            // EndProcess may null the field on another thread, so it is read once.
            var strategy = m_strategy;
            // A step strategy also returns -1 before NextProcess has chosen a sub-job.
            int percent = strategy != null ? strategy.Calculate(e) : -1;
            if (percent < 0)
            {
                return;
            }

            // Checked again under the lock, since EndProcess may have run between the first check
            // and taking the lock.
            if (m_status == MultiProcessStatuses.Processing)
            {
                lock (m_parallelSyncObj)
                {
                    if (m_status == MultiProcessStatuses.Processing)
                    {
                        // Goes through the virtual send, so the held callback drops values that
                        // are not above its current one.
                        SendPercentCallBack(percent);
                    }
                }
            }
        }

        /// <summary>
        /// Turns one sub-job report into a whole-job percent. The list is shared with MultiProcess,
        /// not copied.
        /// </summary>
        private abstract class CallBackStrategy
        {
            private readonly List<SingleProcess> m_processes;

            public abstract int Calculate(InternalPercentCallBackEventArgs e);

            protected CallBackStrategy(List<SingleProcess> processes)
            {
                if (processes == null)
                {
                    throw new ArgumentNullException("processes");
                }
                if (processes.Count == 0)
                {
                    throw new ArgumentException("Processes list is empty", "processes");
                }
                m_processes = processes;
            }

            /// <summary>
            /// The base throws; only the step strategies track a current sub-job.
            /// </summary>
            public virtual SingleProcess CurrentProcess
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public List<SingleProcess> Processes
            {
                [DebuggerStepThrough]
                get
                {
                    return m_processes;
                }
            }


            public virtual bool NextProcess()
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Treats each Factor as a weight: sub-job i covers a share of 0..100 in proportion to its
        /// Factor, starting where the earlier sub-jobs end.
        /// </summary>
        private sealed class StepByStep : StepByStepBase
        {
            private int m_completedProcessPercent;
            private readonly int m_allProcessWeight;

            public StepByStep(List<SingleProcess> processes) : base(processes)
            {
                m_completedProcessPercent = 0;
                m_allProcessWeight = 0;

                foreach (var process in processes)
                {
                    m_allProcessWeight += process.Factor;
                }
            }

            public override bool NextProcess()
            {
                var result = base.NextProcess();

                if (result)
                {
                    m_completedProcessPercent = 0;
                    // Example: factors 1, 2, 1 give a total of 4. For the sub-job with Id 2 the
                    // sum is 100*1 + 100*2 = 300, and 300/4 = 75.
                    for (int i = 0; i < CurrentProcess.Id; i++)
                    {
                        m_completedProcessPercent += 100*Processes[i].Factor;
                    }
                    m_completedProcessPercent /= m_allProcessWeight;
                }
                return result;
            }

            public override int Calculate(InternalPercentCallBackEventArgs e)
            {
                if (CurrentProcess == null)
                {
                    return -1;
                }
                // A report from a later sub-job moves the current one forward to it and recomputes
                // the finished share as NextProcess does; reports from earlier sub-jobs are mapped
                // with the current sub-job's share.
                if (CurrentProcess.Id < e.Id)
                {
                    m_completedProcessPercent = 0;
                    for (int i = 0; i < e.Id; i++)
                    {
                        m_completedProcessPercent += 100 * Processes[i].Factor;
                    }
                    m_completedProcessPercent /= m_allProcessWeight;
                    SetCurrent(Processes[e.Id]);
                }
     

                // Example with factors 1, 2, 1: the sub-job with Id 1 at 50 gives 25 + 50*2/4 =
                // 50.
                return m_completedProcessPercent + (e.Percent*CurrentProcess.Factor)/m_allProcessWeight;
            }
        }

        /// <summary>
        /// Treats each Factor as a running limit on 0..100: sub-job i covers the range from the
        /// previous sub-job's Factor up to its own Factor.
        /// </summary>
        private sealed class StepByStepPercentLimit : StepByStepBase
        {
            private int m_currentInterval;
            private int m_currentPercentLimit;

            public StepByStepPercentLimit(List<SingleProcess> processes) : base(processes)
            {
                m_currentPercentLimit = 0;
                // The first sub-job covers 0..Processes[0].Factor.
                m_currentInterval = Processes[0].Factor;
            }

            public override bool NextProcess()
            {
                var result = base.NextProcess();
                // A sub-job reached by NextProcess maps onto its own range, as one reached by a
                // report does in Calculate.
                if (result && CurrentProcess.Id > 0)
                {
                    SetCurrentRange();
                }
                return result;
            }

            public override int Calculate(InternalPercentCallBackEventArgs e)
            {
                if (CurrentProcess == null)
                {
                    return -1;
                }

                if (CurrentProcess.Id < e.Id)
                {
                    SetCurrent(Processes[e.Id]);
                    SetCurrentRange();
                }

                // Example with factors 30 and 100: the sub-job with Id 1 at 50 gives 30 +
                // 50*70/100 = 65, and Id 0 at 50 gives 0 + 50*30/100 = 15.
                return m_currentPercentLimit + (e.Percent*m_currentInterval)/100;
            }

            private void SetCurrentRange()
            {
                // Needs a previous sub-job, so both callers only reach it for an Id above 0.
                m_currentInterval = CurrentProcess.Factor - Processes[CurrentProcess.Id - 1].Factor;
                m_currentPercentLimit = Processes[CurrentProcess.Id - 1].Factor;
            }
        }

        /// <summary>
        /// Ignores which sub-job reported and averages every sub-job's current percent by weight.
        /// </summary>
        private sealed class Parallel : CallBackStrategy
        {
            private readonly int m_allProcessWeight;

            public Parallel(List<SingleProcess> processes) : base(processes)
            {
                m_allProcessWeight = 0;
                
                foreach (var process in processes)
                {
                    m_allProcessWeight += process.Factor;
                }
            }

            public override int Calculate(InternalPercentCallBackEventArgs e)
            {
                int result = 0;
                foreach (var process in Processes)
                {
                    // Example: factors 1 and 3 at 100 and 20 give (100 + 60)/4 = 40.
                    result += process.CurrentPercent*process.Factor;
                }
                return result/m_allProcessWeight;
            }
        }

        private abstract class StepByStepBase : CallBackStrategy
        {
            private SingleProcess m_currentProcess;

            protected StepByStepBase(List<SingleProcess> processes) : base(processes) { }

            public sealed override SingleProcess CurrentProcess
            {
                [DebuggerStepThrough]
                get
                {
                    return m_currentProcess;
                }
            }

            /// <summary>
            /// The first call picks Id 0. Later calls step to the next Id; after the last one they
            /// return false and leave the current sub-job in place.
            /// </summary>
            public override bool NextProcess()
            {
                if (m_currentProcess == null)
                {
                    m_currentProcess = Processes[0];
                    return true;
                }
                if (m_currentProcess.Id == Processes.Count - 1)
                {
                    return false;
                }

                m_currentProcess = Processes[m_currentProcess.Id + 1];
                return true;
            }

            /// <summary>
            /// Lets Calculate jump ahead without stepping through NextProcess.
            /// </summary>
            protected void SetCurrent(SingleProcess process)
            {
                m_currentProcess = process;
            }
        }
    }
}
