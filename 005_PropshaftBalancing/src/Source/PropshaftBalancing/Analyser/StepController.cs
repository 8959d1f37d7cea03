/*
 * Runs a balancing procedure as an ordered chain of BalancingStep objects, tracking which one is
 * current and driving each step's Active, Enabled and Finished flags plus its callbacks. Steps
 * must be added with Add before Reset or StartStep can use them. StartStep jumps to any listed
 * step, asking for confirmation before discarding finished work, leaving earlier steps enabled and
 * wiping later ones. FinishStep lets the current step veto completion, then opens the next step
 * for the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Properties;

namespace PropshaftBalancing.Analyser
{
    public class StepController
    {
        #region Fields

        /// <summary>
        /// UI used only to ask the yes/no question before finished results are cleared.
        /// </summary>
        private readonly IBalanceUIControl _balanceUi;
        private readonly LinkedList<BalancingStep> _steps;
        /// <summary>
        /// Null until the first StartStep or Reset, so CurrentStep returns null until then.
        /// </summary>
        private LinkedListNode<BalancingStep> _currentStep;
        #endregion Fields

        #region Constructors

        public StepController(IBalanceUIControl balanceUi)
        {
            _balanceUi = balanceUi;
            _steps = new LinkedList<BalancingStep>();
        }
        #endregion Constructors

        #region Properties

        public IEnumerable<BalancingStep> Steps
        {
            get
            {
                // Iterates the live list lazily, so adding or clearing steps while a caller is
                // still enumerating makes the enumerator throw.
                foreach (var item in _steps)
                {
                    yield return item;
                }
            }
        }

        public BalancingStep CurrentStep => _currentStep?.Value;
        #endregion Properties

        #region Methods

        public void Add(BalancingStep step)
        {
            _steps.AddLast(step);
        }

        public void Clear()
        {
            _steps.Clear();
        }

        public void Reset()
        {
            // An empty list leaves everything unchanged; otherwise the first step is made current
            // without running it.
            if (_steps.First != null)
            {
                StartStep(_steps.First.Value, false);
            }
        }

        public void StartStep(BalancingStep newStep, Boolean andStart = true)
        {
            // Find matches with Equals and returns the first match, so a duplicated step always
            // resolves to its earliest position.
            var found = _steps.Find(newStep);
            if (found == null)
            {
                throw new ArgumentException(@"Supplied step does not exist in the 'steps' collection of the step controller");
            }

            if (_currentStep != null)
            {
                var currentNode = _currentStep;
                // Walks back from the current step, so the prompt appears only when the target is
                // the current step or an earlier one, is finished, and is not the final step;
                // answering no returns before any state changes.
                while (currentNode != null)
                {
                    if (currentNode.Value.Equals(found.Value))
                    {
                        if (currentNode.Value.Finished && currentNode != _steps.Last)
                        {
                            if (!_balanceUi.ShowMessageBoxYesNo(Resources.BalancingStep_StartStep_Clear_results_, Resources.BalancingStep_StartStep_Clear_results))
                            {
                                return;
                            }
                        }
                    }
                    currentNode = currentNode.Previous;
                }
            }
            var myStep = found;
            _currentStep = myStep;
            _currentStep.Value.Active = true;
            _currentStep.Value.Enabled = true;
            _currentStep.Value.ClearResult?.Invoke();
            LinkedListNode<BalancingStep> nextNode = _currentStep;
            // Earlier steps stay enabled so the user can go back to them, but none is active.
            while ((nextNode = nextNode.Previous) != null)
            {
                nextNode.Value.Active = false;
                nextNode.Value.Enabled = true;
            }
            nextNode = _currentStep;
            // Every later step loses its result and is disabled and unfinished, so the chain must
            // be completed again from here.
            while ((nextNode = nextNode.Next) != null)
            {
                nextNode.Value.ClearResult?.Invoke();
                nextNode.Value.Active = false;
                nextNode.Value.Enabled = false;
                nextNode.Value.Finished = false;
            }
            // If andStart is set but RunStep is null, InitialiseStep runs instead.
            if (andStart && _currentStep.Value.RunStep != null)
            {
                _currentStep.Value.RunStep.Invoke();
                return;
            }
            _currentStep.Value.InitialiseStep?.Invoke();
        }

        public void FinishStep()
        {
            if (_currentStep != null)
            {
                if (_currentStep.Value.FinishedStep != null)
                {
                    // A false return from the FinishedStep callback vetoes completion and leaves
                    // every flag unchanged.
                    if (!_currentStep.Value.FinishedStep())
                    {
                        return;
                    }
                }
                _currentStep.Value.Finished = true;
                // On the last step only Finished is set. _currentStep is not moved forward here,
                // even though the next step is made active.
                if (_currentStep.Next != null)
                {
                    _currentStep.Next.Value.Active = true;
                    _currentStep.Next.Value.Enabled = true;
                    _currentStep.Value.Active = false;
                    _currentStep.Next.Value.InitialiseStep?.Invoke();
                }
            }
        }
        #endregion Methods
    }
}
