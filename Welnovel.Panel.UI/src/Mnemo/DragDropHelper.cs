/*
 * Lets WPF elements be dragged with the pointer and dropped onto other elements, all set up
 * through attached properties. A left-button press on a source creates a DragAdorner that holds
 * the source element as its data and is drawn in the source parent's adorner layer. Moving with
 * the button held starts the system drag, and entering a target moves the preview into that
 * target's layer. Drag-over repositions the preview, while a drop or a button release removes it.
 * Every handler reads and replaces the single _adorner field of the shared Instance, so a press
 * must come before any move for a drag to start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using Welnovel.Panel.UI.Properties;


namespace Welnovel.Panel.UI.Mnemo
{
    /// <summary>
    /// Semi-transparent copy of the dragged element drawn in an adorner layer and moved with the
    /// pointer.
    /// </summary>
    public class DragAdorner : Adorner
    {
        /// <summary>
        /// The layer the adorner added itself to; Detach removes it from this same layer, so the
        /// adorner must not be moved to another layer.
        /// </summary>
        private readonly AdornerLayer _adornerLayer;
        private readonly ContentPresenter _contentPresenter;
        /// <summary>
        /// Offsets set by SetPosition and applied as a translation in GetDesiredTransform, relative
        /// to the adorned element.
        /// </summary>
        private double _left;
        private double _top;
        private readonly DataTemplate _adornerTemplate;
        /// <summary>
        /// The dragged source element; handlers compare it by reference with the sender and carry
        /// it over when the preview moves to another target.
        /// </summary>
        private readonly object _dragData;

        public DataTemplate AdornerTemplate
        {
            get { return _adornerTemplate; }
        }

        public object DragData
        {
            get { return _dragData; }
        }

        /// <summary>
        /// Adds itself to the layer at once; Detach must be called to remove it.
        /// </summary>
        public DragAdorner(UIElement adornedElement, AdornerLayer adornerLayer, DataTemplate adornerTemplate, object dragData)
            : base(adornedElement)
        {
            _adornerLayer = adornerLayer;
            _adornerTemplate = adornerTemplate;
            _dragData = dragData;
            // The 0.7 opacity is what makes the preview semi-transparent.
            _contentPresenter = new ContentPresenter { Content = dragData, ContentTemplate = adornerTemplate, Opacity = 0.7 };
            // The layer must be non-null, because Add is called on it directly.
            adornerLayer.Add(this);
        }

        /// <summary>
        /// Subtracts InitialPosition, the grab point inside the source, so the preview keeps the
        /// pointer at the same spot it was grabbed.
        /// </summary>
        public void SetPosition(double left, double top)
        {
            // Example: grabbed at (10,5) inside the source with the pointer at (100,40) gives
            // offsets (90,35), so the grab point stays under the pointer.
            _left = left - InitialPosition.X;
            _top = top - InitialPosition.Y;
            if (_adornerLayer != null)
            {
                // Update makes the layer ask for GetDesiredTransform again, which is how the new
                // offsets take effect.
                _adornerLayer.Update(AdornedElement);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The preview is as large as the templated content wants to be.
            _contentPresenter.Measure(constraint);
            return _contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The presenter fills the whole adorner; where it appears comes from the transform,
            // not from arranging.
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because there is exactly one child, matching
            // VisualChildrenCount.
            return _contentPresenter;
        }
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// When the base transform is null an empty group is returned and the offset is dropped.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            var ttr = base.GetDesiredTransform(transform);
            if (ttr == null)
            {
                return result;
            }
            // The base placement is added first and the translation second, so _left and _top
            // shift the preview from the adorned element's own position.
            result.Children.Add(ttr);
            result.Children.Add(new TranslateTransform(_left, _top));
            return result;
        }

        public void Detach()
        {
            _adornerLayer.Remove(this);
        }

        /// <summary>
        /// Set through an object initializer, that is after the constructor has already added the
        /// adorner; SetPosition reads it, so it has to be set before that call.
        /// </summary>
        public Point InitialPosition { get; set; }
    }

    /// <summary>
    /// Attached properties that turn elements into drag sources or drop targets; all handlers share
    /// one lazily created instance, so only one drag preview exists at a time.
    /// </summary>
    public class DragDropHelper
    {
        /// <summary>
        /// Turning this on attaches the three preview mouse handlers of Instance, and turning it
        /// off detaches them.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(Boolean), typeof(DragDropHelper),
                                                    new UIPropertyMetadata(false, IsDragSourceChangedCallBack));
        public static readonly DependencyProperty IsDragTargetProperty = DependencyProperty.RegisterAttached(
            "IsDragTarget", typeof(Boolean), typeof(DragDropHelper),
                                                    new UIPropertyMetadata(false, IsDragTargetChanged));

        public static readonly DependencyProperty DragDropTemplateProperty = DependencyProperty.RegisterAttached(
            "DragDropTemplate", typeof(DataTemplate), typeof(DragDropHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// Key.None, the default, means no key has to be held to start a drag.
        /// </summary>
        public static readonly DependencyProperty DragKeyProperty = DependencyProperty.RegisterAttached(
                "DragKey", typeof(Key), typeof(DragDropHelper), new UIPropertyMetadata(Key.None, DragKeyChangedCallBack));

        /// <summary>
        /// Read at each press, so a change affects the next drag but not one already in progress.
        /// </summary>
        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.RegisterAttached(
            "IsDragDropEnabled", typeof(Boolean), typeof(DragDropHelper), new FrameworkPropertyMetadata(true));

        private static DragDropHelper _instance;
        public static DragDropHelper Instance
        {
            // Because every element subscribes methods of this one object, the -= in the change
            // callbacks removes exactly the delegates that += added.
            get { return _instance ?? (_instance = new DragDropHelper()); }
        }

        /// <summary>
        /// Current preview; null when no drag is in progress.
        /// </summary>
        private DragAdorner _adorner;

        private static void IsDragSourceChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dragSource = d as UIElement;
            if (dragSource == null)
            {
                // Only a UIElement has the mouse events needed to act as a source.
                throw new Exception(Resources.DragDropHelper_WrongSource);
            }

            // WPF raises this callback only when the value actually changes, so setting true twice
            // does not subscribe twice.
            if ((Boolean)e.NewValue)
            {
                dragSource.PreviewMouseLeftButtonDown += Instance.SourcePreviewMouseLeftButtonDown;
                dragSource.PreviewMouseLeftButtonUp += Instance.SourcePreviewMouseLeftButtonUp;
                dragSource.PreviewMouseMove += Instance.SourcePreviewMouseMove;
            }
            else
            {
                dragSource.PreviewMouseLeftButtonDown -= Instance.SourcePreviewMouseLeftButtonDown;
                dragSource.PreviewMouseLeftButtonUp -= Instance.SourcePreviewMouseLeftButtonUp;
                dragSource.PreviewMouseMove -= Instance.SourcePreviewMouseMove;
            }
        }

        public static void SetIsDragSource(UIElement element, bool value)
        {
            element.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDragSource(UIElement element)
        {
            return (bool)element.GetValue(IsDragSourceProperty);
        }


        /// <summary>
        /// Starts the system drag only while the left button is held and the preview belongs to
        /// this same sender.
        /// </summary>
        private void SourcePreviewMouseMove(object sender, MouseEventArgs e)
        {
            // No preview means the press did not start a drag, for example because dragging was
            // disabled, the key was not held or there was no parent.
            if (_adorner == null)
            {
                return;
            }
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // A press on one source followed by a move over another source does not start a drag.
            if (_adorner.DragData != sender)
            {
                return;
            }
            var element = sender as UIElement;
            if (element == null)
            {
                return;
            }
            // DoDragDrop blocks until the drop ends; the dragged element itself is the data.
            DragDrop.DoDragDrop(element, element, DragDropEffects.Move);
            // A drop or a drag-enter may already have replaced or cleared _adorner while
            // DoDragDrop was running, so it is checked again.
            if (_adorner != null)
            {
                _adorner.Detach();
                _adorner = null;
            }
        }

        private void SourcePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_adorner == null)
            {
                return;
            }

            // Releasing before the system drag starts discards the preview.
            _adorner.Detach();
            _adorner = null;
        }

        /// <summary>
        /// Drag begins only if enabled and, when DragKey is set, that key is held.
        /// </summary>
        private void SourcePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dragSource = sender as UIElement;
            if (dragSource == null)
            {
                return;
            }

            if (!(bool)dragSource.GetValue(IsDragDropEnabledProperty))
            {
                return;
            }

            var dragKey = (Key)dragSource.GetValue(DragKeyProperty);
            if (dragKey != Key.None)
            {
                // The key is checked only at the moment of the press; releasing it afterwards does
                // not cancel the drag.
                if (!Keyboard.IsKeyDown(dragKey))
                {
                    return;
                }
            }

            // The preview is placed in the parent's adorner layer so it can follow the pointer
            // beyond the element's bounds.
            var parent = VisualTreeHelper.GetParent(dragSource) as UIElement;
            if (parent == null)
            {
                return;
            }

            // A null template is passed on as is when no DragDropTemplate was set.
            var adornerTemplate = dragSource.GetValue(DragDropTemplateProperty) as DataTemplate;
            // Removes a preview left from an earlier press before replacing it.
            if (_adorner != null)
            {
                _adorner.Detach();
            }
            _adorner = new DragAdorner(parent, AdornerLayer.GetAdornerLayer(parent), adornerTemplate, dragSource)
                           {
                               InitialPosition = e.GetPosition(dragSource)
                           };
            // Measured relative to the parent; subtracting the grab point in SetPosition places
            // the preview over the source's own top-left corner.
            var pos = e.GetPosition(parent);
            _adorner.SetPosition(pos.X, pos.Y);
        }

        private static void IsDragTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dragTarget = d as UIElement;
            if (dragTarget == null)
            {
                // Only a UIElement can accept drops and raise the drag events used here.
                throw new Exception(Resources.DragDropHelper_WrongTarget);
            }
            if ((bool)e.NewValue)
            {
                // Without AllowDrop the element would not raise drag and drop events at all.
                dragTarget.AllowDrop = true;
                dragTarget.PreviewDrop += Instance.TargetPreviewDrop;
                dragTarget.PreviewDragEnter += Instance.TargetPreviewDragEnter;
                dragTarget.PreviewDragOver += Instance.TargetPreviewDragOver;
                dragTarget.PreviewDragLeave += Instance.TargetPreviewDragLeave;
            }
            else
            {
                dragTarget.AllowDrop = false;
                dragTarget.PreviewDrop -= Instance.TargetPreviewDrop;
                dragTarget.PreviewDragEnter -= Instance.TargetPreviewDragEnter;
                dragTarget.PreviewDragOver -= Instance.TargetPreviewDragOver;
                dragTarget.PreviewDragLeave -= Instance.TargetPreviewDragLeave;
            }
        }

        private void TargetPreviewDragLeave(object sender, DragEventArgs e)
        {
        }

        private void TargetPreviewDragOver(object sender, DragEventArgs e)
        {
            if (_adorner == null)
            {
                return;
            }
            var element = sender as UIElement;
            if (element == null)
            {
                return;
            }
            // Measured relative to the target, the same element whose layer now holds the preview
            // after TargetPreviewDragEnter.
            var pos = e.GetPosition(element);
            _adorner.SetPosition(pos.X, pos.Y);
        }

        /// <summary>
        /// Moves the preview into the entered target's adorner layer, keeping the template, data
        /// and grab offset.
        /// </summary>
        private void TargetPreviewDragEnter(object sender, DragEventArgs e)
        {
            var dragTarget = sender as UIElement;
            if (dragTarget == null)
            {
                return;
            }
            if (_adorner == null)
            {
                return;
            }
            // The grab offset is kept so the preview does not jump when it moves into another
            // layer.
            var initialPosition = _adorner.InitialPosition;
            var newAdorner = new DragAdorner(dragTarget, AdornerLayer.GetAdornerLayer(dragTarget), _adorner.AdornerTemplate, _adorner.DragData)
            {
                InitialPosition = initialPosition
            };

            // The old adorner is detached only after the new one exists so the data is still
            // reachable.
            _adorner.Detach();
            _adorner = newAdorner;
            // Positions the new preview at once instead of waiting for the next drag-over.
            var pos = e.GetPosition(sender as UIElement);
            _adorner.SetPosition(pos.X, pos.Y);
        }

        /// <summary>
        /// Only removes the preview; the moved element is not repositioned here.
        /// </summary>
        private void TargetPreviewDrop(object sender, DragEventArgs e)
        {
            // Drop events that arrive with no preview present are ignored.
            if (_adorner == null)
            {
                return;
            }
            _adorner.Detach();
            _adorner = null;
        }

        public static void SetIsDragTarget(UIElement element, bool value)
        {
            element.SetValue(IsDragTargetProperty, value);
        }

        public static bool GetIsDragTarget(UIElement element)
        {
            return (bool)element.GetValue(IsDragTargetProperty);
        }

        /// <summary>
        /// Unlike the other accessors, this one and its setter accept any DependencyObject.
        /// </summary>
        public static DataTemplate GetDragDropTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(DragDropTemplateProperty);
        }

        public static void SetDragDropTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DragDropTemplateProperty, value);
        }

        private static void DragKeyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public static void SetDragKey(UIElement element, Key value)
        {
            element.SetValue(DragKeyProperty, value);
        }

        public static Key GetDragKey(UIElement element)
        {
            return (Key)element.GetValue(DragKeyProperty);
        }

        public static void SetIsDragDropEnabled(UIElement element, bool value)
        {
            element.SetValue(IsDragDropEnabledProperty, value);
        }

        public static bool GetIsDragDropEnabled(UIElement element)
        {
            return (bool)element.GetValue(IsDragDropEnabledProperty);
        }
    }
}
