/*
 * Wraps a CameraPositionReportObject in a WPF dependency object so that a view can bind to a
 * camera's name, its reference-state text and its error text. The constructor copies the camera
 * name and sets the first state from whether a reference view exists. Reject and Accesp pass the
 * decision to the report object and then replace the state text. Each property accessor moves the
 * call to the object's dispatcher when it comes from another thread, and changes to two of the
 * properties go to virtual hooks that subclasses can override.
 */
namespace SolneDor.ClientUI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using SolneDor.BusinessLogic;
    using SolneDor.ClientUI;
    using SolneDor.ClientUI.Properties;
    using SolneDor.DataAccess;
    using System.Runtime.CompilerServices;


    public class ICPACameraObject : DependencyObject
    {
        public static readonly DependencyProperty CameraNameProperty = DependencyProperty.Register("CameraName", typeof(string),
                typeof(ICPACameraObject), new UIPropertyMetadata(String.Empty));
        /// <summary>
        /// Unlike CameraName, this property and CameraHasError register a change callback, so every
        /// change of value reaches the matching virtual hook below.
        /// </summary>
        public static readonly DependencyProperty CameraRefStateProperty = DependencyProperty.Register("CameraRefState", typeof(string),
                typeof(ICPACameraObject), new UIPropertyMetadata(String.Empty, OnCameraStateChange));

        public static readonly DependencyProperty CameraHasErrorProperty = DependencyProperty.Register("CameraHasError", typeof(string),
       typeof(ICPACameraObject), new UIPropertyMetadata(String.Empty, OnCameraHasErrorChange));

        private static void OnCameraHasErrorChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ICPACameraObject obj = source as ICPACameraObject;
            obj.OnCameraHasErrorChange();
        }

        /// <summary>
        /// Empty here; overriding it is the only way to react to CameraHasError changes, and it
        /// runs on the dispatcher thread because SetValue is only reached there.
        /// </summary>
        protected virtual void OnCameraHasErrorChange()
        {
        }

        private static void OnCameraStateChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ICPACameraObject obj = source as ICPACameraObject;
            obj.OnCameraStateChange();
        }

        protected virtual void OnCameraStateChange()
        {
        }

        public string CameraName
        {
            get
            {
                if (!CheckAccess())
                {
                    // A read from another thread blocks on a synchronous Invoke; the lambda enters
                    // this getter again on the dispatcher thread, where CheckAccess succeeds and
                    // GetValue runs.
                    return (string)this.Dispatcher.Invoke(new Func<string>(() => { return this.CameraName; }));
                }
                return (string)GetValue(CameraNameProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    // A write from another thread is queued with BeginInvoke and returns at once,
                    // so a read on that thread right afterwards can still return the old name.
                    this.Dispatcher.BeginInvoke(new Action(() => { this.CameraName = value; }));
                }
                else
                {
                    SetValue(CameraNameProperty, value);
                }
            }
        }

        public string CameraRefState
        {
            get
            {
                if (!CheckAccess())
                {
                    return (string)this.Dispatcher.Invoke(new Func<string>(() => { return this.CameraRefState; }));
                }
                return (string)GetValue(CameraRefStateProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { this.CameraRefState = value; }));
                }
                else
                {
                    SetValue(CameraRefStateProperty, value);
                }
            }
        }

        public string CameraHasError
        {
            get
            {
                if (!CheckAccess())
                {
                    return (string)this.Dispatcher.Invoke(new Func<string>(() => { return this.CameraHasError; }));
                }
                return (string)GetValue(CameraHasErrorProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { this.CameraHasError = value; }));
                }
                else
                {
                    SetValue(CameraHasErrorProperty, value);
                }
            }
        }


        /// <summary>
        /// Private, so the only way to build one from outside is the public constructor, which
        /// requires a report object that the other members dereference.
        /// </summary>
        private ICPACameraObject() { }

        public CameraPositionReportObject CameraPositionReportObject { get; set; }

        public void Reject(bool noSignal)
        {
            this.CameraPositionReportObject.reject(noSignal);
            // The report object is updated first; if its reject call throws, the displayed state
            // is left unchanged.
            this.CameraRefState = SolneDor.TextResources.Resource1.ICPAStateNotAccepted;
        }

        public void Accesp()
        {
            this.CameraPositionReportObject.accept();

            this.CameraRefState = SolneDor.TextResources.Resource1.ICPAStateAccepted;

        }

        public void Skip()
        {

        }

        public ICPACameraObject(CameraPositionReportObject camObject)
        {
            this.CameraPositionReportObject = camObject;
            // The object belongs to the dispatcher of the thread that creates it, so these
            // constructor writes take the direct SetValue path and are not queued.
            this.CameraName = this.CameraPositionReportObject.Cam.Name;

            this.CheckCameraState();
        }

        public void CheckCameraState()
        {
            // A missing reference view gives the no-reference text; otherwise the state is cleared
            // to the same empty string used as the default value.
            if (this.CameraPositionReportObject.ReferenceView == null)
                this.CameraRefState = SolneDor.TextResources.Resource1.ICPANoreferenceImage;
            else
                this.CameraRefState = String.Empty;
        }
    }
}
