namespace GoldenEye.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using GoldenEye.Common;
    using GoldenEye.Model.Interface;
    using GoldenEye.ViewModel.Interface;

    /// <summary>
    /// One node of the captured tree as UITreeNodeControl shows it, over the model's node.
    /// </summary>
    public class UITreeNodeControlViewModel : NotifyPropertyChangedBase, IUITreeNodeControlViewModel
    {
        private Visibility fEditModeVisibility = Visibility.Collapsed;
        private Visibility fStaticModeVisibility = Visibility.Visible;
        private bool fIsSelected;

        /// <param name="node">The model's node.</param>
        /// <param name="outline">Outlines a rectangle on the screen; run when the mouse enters the node.</param>
        public UITreeNodeControlViewModel(IUINodeDataModel node, Action<Rect> outline)
        {
            this.Node = node;
            // The whole subtree is built once, here. Children added to the model's node later do
            // not appear.
            this.Children = node.Children.Select(child => new UITreeNodeControlViewModel(child, outline)).ToList();
            // The rectangle is read when the mouse enters, not when this object is made. Every
            // node shares one outline callback.
            this.MouseEnterCommand = new Command(() => outline(node.BoundingRectangle));
        }

        public IUINodeDataModel Node { get; private set; }

        public List<UITreeNodeControlViewModel> Children { get; private set; }

        public ICommand MouseEnterCommand { get; private set; }

        /// <summary>
        /// These setters raise PropertyChanged even when the value has not changed.
        /// </summary>
        public Visibility EditModeVisibility
        {
            get
            {
                return this.fEditModeVisibility;
            }

            set
            {
                this.fEditModeVisibility = value;
                this.OnPropertyChanged(() => this.EditModeVisibility);
            }
        }

        public Visibility StaticModeVisibility
        {
            get
            {
                return this.fStaticModeVisibility;
            }

            set
            {
                this.fStaticModeVisibility = value;
                this.OnPropertyChanged(() => this.StaticModeVisibility);
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.fIsSelected;
            }

            set
            {
                this.fIsSelected = value;
                this.OnPropertyChanged(() => this.IsSelected);
            }
        }

        /// <summary>
        /// Always executable and ignores its parameter. CanExecuteChanged is never raised, because
        /// its add and remove do nothing.
        /// </summary>
        private class Command : ICommand
        {
            private readonly Action fExecute;

            public Command(Action execute)
            {
                this.fExecute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                this.fExecute();
            }
        }
    }
}
