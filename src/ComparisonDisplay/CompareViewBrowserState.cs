/*
 * Holds the comparison view's toggles, zoom levels and rendering flags. Each change is published
 * on two channels: a property-change notification for bindings, and a StateChange pushed through
 * an Rx subject and exposed as StateChanges. Every setter ignores a write equal to the current
 * value, so neither channel fires for repeats. The two rendering flags send no StateChange of
 * their own; whenever either changes and both are then true, one BothDocsRendered change is sent
 * instead. The subject replays nothing, so a subscriber sees only changes made after it
 * subscribes.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using GalaSoft.MvvmLight;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    public class CompareViewBrowserState : ObservableObject
    {
        /// <summary>
        /// These strings equal the PropertyName values the matching setters put on a StateChange,
        /// so a subscriber can compare against them. SyncScroll, StartTour, the print and save
        /// counters and BothDocsRendered have no such constant here.
        /// </summary>
        public const string NeatOverrideProperty = nameof(NeatOverride);
        public const string IgnorePairedLinesProperty = nameof(IgnorePairedLines);
        public const string DpiZoomProperty = nameof(DpiZoom);
        public const string UserZoomProperty = nameof(UserZoom);

        private bool _syncScroll;
        private bool _startTour;
        private int _togglePrinting;
        /// <summary>
        /// Because equal writes are ignored, these counters only signal when the number changes.
        /// Writing 1 and then 1 again emits once, so a caller must write 1, then 2, to signal
        /// twice.
        /// </summary>
        private int _toggleSaving;
        private bool _neatOverride;
        private bool _ignorePairedLines;
        private int _dpiZoom;
        private int _userZoom;

        private bool _rightDocRendered;
        private bool _leftDocRendered;
        /// <summary>
        /// The subject is created once, and nothing here completes or disposes it.
        /// </summary>
        private readonly Subject<StateChange> _stateChanges;

        public CompareViewBrowserState()
        {
            _stateChanges = new Subject<StateChange>();
        }

        public bool SyncScroll
        {
            get => _syncScroll;
            set
            {
                if (_syncScroll == value) return;
                _syncScroll = value;
                RaisePropertyChanged(nameof(SyncScroll));
                _stateChanges.OnNext(new StateChange{ PropertyName = nameof(SyncScroll), NewValue = value });
            }
        }

        /// <summary>
        /// AsObservable hides the Subject, so subscribers cannot push values into it.
        /// </summary>
        public IObservable<StateChange> StateChanges => _stateChanges.AsObservable();

        public bool StartTour
        {
            get => _startTour;
            set
            {
                if (_startTour == value) return;
                _startTour = value;
                RaisePropertyChanged(nameof(StartTour));
                _stateChanges.OnNext(new StateChange { PropertyName = nameof(StartTour), NewValue = value });
            }
        }

        public int TogglePrinting
        {
            get => _togglePrinting;
            set
            {
                if (_togglePrinting == value) return;
                _togglePrinting = value;
                RaisePropertyChanged(nameof(TogglePrinting));
                _stateChanges.OnNext(new StateChange { PropertyName = nameof(TogglePrinting), NewValue = value });
            }
        }

        public int ToggleSaving
        {
            get => _toggleSaving;
            set
            {
                if (_toggleSaving == value) return;
                _toggleSaving = value;
                RaisePropertyChanged(nameof(ToggleSaving));
                _stateChanges.OnNext(new StateChange { PropertyName = nameof(ToggleSaving), NewValue = value });
            }
        }

        public bool NeatOverride
        {
            get => _neatOverride;
            set
            {
                if (_neatOverride == value) return;
                _neatOverride = value;
                RaisePropertyChanged(nameof(NeatOverride));
                _stateChanges.OnNext(new StateChange { PropertyName = nameof(NeatOverride), NewValue = value });
            }
        }

        public bool IgnorePairedLines
        {
            get => _ignorePairedLines;
            set
            {
                if (_ignorePairedLines == value) return;
                _ignorePairedLines = value;
                RaisePropertyChanged(nameof(IgnorePairedLines));
                _stateChanges.OnNext(new StateChange { PropertyName = nameof(IgnorePairedLines), NewValue = value });
            }
        }

        public int DpiZoom
        {
            get => _dpiZoom;
            set
            {
                if (_dpiZoom == value) return;
                _dpiZoom = value;
                RaisePropertyChanged(nameof(DpiZoom));
                _stateChanges.OnNext(new StateChange { PropertyName = nameof(DpiZoom), NewValue = value });
            }
        }

        public int UserZoom
        {
            get => _userZoom;
            set
            {
                if (_userZoom == value) return;
                _userZoom = value;
                RaisePropertyChanged(nameof(UserZoom));
                _stateChanges.OnNext(new StateChange { PropertyName = nameof(UserZoom), NewValue = value });
            }
        }

        /// <summary>
        /// This value is computed from the two flags and has no backing field, so it notifies only
        /// through EmitBothDocsRendered.
        /// </summary>
        public bool BothDocsRendered => _rightDocRendered && _leftDocRendered;

        public bool LeftDocRendered
        {
            get => _leftDocRendered;
            set
            {
                if (_leftDocRendered == value) return;
                _leftDocRendered = value;
                RaisePropertyChanged(nameof(LeftDocRendered));
                // Only a property change is raised for this flag itself, and StateChanges hears
                // about it only through the combined check.
                EmitBothDocsRendered();
            }
        }

        public bool RightDocRendered
        {
            get => _rightDocRendered;
            set
            {
                if (_rightDocRendered == value) return;
                _rightDocRendered = value;
                RaisePropertyChanged(nameof(RightDocRendered));
                EmitBothDocsRendered();
            }
        }

        private void EmitBothDocsRendered()
        {
            // Setting the left flag true while the right is false emits nothing, and then setting
            // the right flag true emits BothDocsRendered = true once. Setting either flag back to
            // false emits nothing, so StateChanges never carries false for this name. Turning that
            // flag true again emits true a second time.
            if (LeftDocRendered && RightDocRendered)
            {
                RaisePropertyChanged(nameof(BothDocsRendered));
                _stateChanges.OnNext(new StateChange { PropertyName = nameof(BothDocsRendered), NewValue = BothDocsRendered });
            }
        }
    }
}
