/*
 * A flat, borderless button with bold text that shows one of three images according to a
 * three-value state. Setting State always reapplies the image for the new state. Setting one of
 * the image properties reapplies only when that image belongs to the current state, so images and
 * state may be assigned in any order. The constructor fixes the size at 110 by 150, lays the text
 * at the bottom centre over the image, and starts in the not-visited state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace CommonDtmControls.MotorCommissioning
{
    public sealed class ExtendedButtonControl : Button
    {
        public enum ButtonState
        {
            NotVisitedButtonState,
            ActiveButtonState,
            VisitedButtonState
        }

        private ButtonState _state;
        private Image _notVisited;
        private Image _active;
        private Image _visited;

        public ButtonState State
        {
            get { return _state; }
            set
            {
                // The image is reapplied even when the same state is assigned again, so
                // reassigning State refreshes the picture.
                _state = value;
                UpdateButtonImage();
            }
        }

        public Image NotVisited
        {
            get { return _notVisited; }
            set
            {
                _notVisited = value;
                // Only the image for the current state is pushed to Image; otherwise the new image
                // is picked up when State later switches to it.
                if (_state == ButtonState.NotVisitedButtonState) UpdateButtonImage();
            }
        }

        public Image Active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (_state == ButtonState.ActiveButtonState) UpdateButtonImage();
            }
        }

        public Image Visited
        {
            get { return _visited; }
            set
            {
                _visited = value;
                if (_state == ButtonState.VisitedButtonState) UpdateButtonImage();
            }
        }

        /// <summary>
        /// Set once from the constructor argument; the button itself never reads it.
        /// </summary>
        public int Index { get; set; }

        public ExtendedButtonControl(int index)
        {
            InitializeComponent();

            #region button properties

            Index = index;
            this.TextAlign = ContentAlignment.BottomCenter;
            this.FlatStyle = FlatStyle.Flat;
            this.Size = new Size(110, 150);
            this.Margin = new Padding(0, 3, 0, 0);
            // A transparent hover colour keeps the flat button from painting a highlight over its
            // image.
            this.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.FlatAppearance.BorderSize = 0;
            this.Font = new Font(this.Font, FontStyle.Bold);
            this.TextImageRelation = TextImageRelation.Overlay;

            #endregion
            // Assigned through the property, not the field, so UpdateButtonImage runs; no image is
            // set yet, so Image starts null.
            State = ButtonState.NotVisitedButtonState;
        }

        private void UpdateButtonImage()
        {
            // A state outside the three enum members matches no case and leaves Image unchanged.
            switch (_state)
            {
                case ButtonState.NotVisitedButtonState:
                    Image = _notVisited;
                    break;
                case ButtonState.ActiveButtonState:
                    Image = _active;
                    break;
                case ButtonState.VisitedButtonState:
                    Image = _visited;
                    break;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
