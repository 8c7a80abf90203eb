/*
 * Implements ICommand by passing Execute and CanExecute on to delegates given at construction; a
 * null can-execute delegate means the command is always enabled. CanExecuteChanged subscribers are
 * held only as weak references to their handler delegates, so the command does not keep them
 * alive, and dead entries are pruned whenever a handler is added or removed. FireCanExecuteChanged
 * walks a snapshot of that list and raises each live handler, either directly or through
 * DelegateUtils.Invoke, depending on DelegateUtils.CheckAccess.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SolneDor.Base
{
    /// <summary>
    ///     A command whose sole purpose is to relay its functionality to other
    ///     objects by invoking delegates. The default return value for the CanExecute
    ///     method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        ///     Inner logger.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RelayCommand));

        #region Fields
        /// <summary>
        /// Each WeakReference targets an EventHandler delegate passed to the add accessor.
        /// </summary>
        private readonly List<WeakReference> _canExecuteChangedListener = new List<WeakReference>();

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// For subclasses: CanExecuteProperty is readonly and stays null here, so the command is
        /// always executable, while ExecuteProperty must be assigned by the subclass before Execute
        /// is called.
        /// </summary>
        protected RelayCommand()
        {
        }

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        // use this one if you already have predicate and want to
        // avoid reference to lambda compiled only by consumer assembly
        // if passing just a lambda
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            ExecuteProperty = execute;
            CanExecuteProperty = canExecute;
            FireCanExecuteChanged(); // notify that this command is active
        }

        /// <summary>
        /// The wrapping lambdas are never null, so the main constructor's null check does not catch
        /// a null execute or canExecute here; a null argument only surfaces when the command is
        /// executed or queried.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute)
            : this((obj) => execute.Invoke(), (obj) => canExecute.Invoke())
        {
        }

        public RelayCommand(Action execute)
            : this((obj) => execute.Invoke())
        {
        }
        #endregion // Constructors

        #region ICommand Members

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameters)
        {
            return CanExecuteProperty == null || CanExecuteProperty(parameters);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChangedListener.Add(new WeakReference(value));
                CleanCanExecuteChangedListener();
            }
            remove
            {
                if (value == null)
                {
                    return;
                }
                // Compares by delegate equality against each weak target, so every stored entry
                // equal to value is removed, not just the first.
                _canExecuteChangedListener.RemoveAll(
                    wr => value.Equals(wr.Target)
                );
                CleanCanExecuteChangedListener();
            }
        }

        public void FireCanExecuteChanged()
        {
            // add all listener is necessary to prevent collection modification
            var weakReferences = new List<WeakReference>(_canExecuteChangedListener);
            // broad cast execute change
            foreach (var weakRef in weakReferences)
            {
                CallWeakReference(weakRef);
            }
        }

        private void CleanCanExecuteChangedListener()
        {
            _canExecuteChangedListener.RemoveAll(
                wr => wr.Target == null || !wr.IsAlive
            );
        }

        private void CallWeakReference(WeakReference wr)
        {
            try
            {
                // The handler can still be collected between this check and reading Target; the
                // as-cast then yields null and nothing is raised.
                if (wr.IsAlive)
                {
                    var eventHandler = wr.Target as EventHandler;
                    if (eventHandler != null)
                    {
                        if (DelegateUtils.CheckAccess())
                        {
                            eventHandler.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            DelegateUtils.Invoke(eventHandler, this, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catching here keeps one failing handler from stopping the remaining handlers in
                // FireCanExecuteChanged; only the exception type name is logged.
                Log.Info("CallWeakReference", string.Format("Exception calling {0}: {1}", wr.Target, e.GetType().Name));
            }
        }
        public void Execute(object parameters)
        {
            ExecuteProperty(parameters);
        }
        #endregion // ICommand Members
        protected Action<object> ExecuteProperty;
        protected readonly Predicate<object> CanExecuteProperty;
    }
}
