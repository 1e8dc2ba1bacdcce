/*
 * Spins an integer held in the base's TextValue. RefreshView writes Value's text and clears
 * TextValueIsChanged. Up and Down shift Value by Delta, which starts at 1, inside a refresh block.
 * Pending typed text is committed first, the step is added and clamped, and unblocking triggers a
 * single RefreshView.
 */
namespace Welnovel.Controls.Common
{
    public class IntSpinEdit : ProtoSpinEdit<int>
    {
        private bool _blockRefresh;

        /// <summary>
        /// Setting this to false always refreshes, so every ShiftValue ends with one view update.
        /// </summary>
        private bool BlockRefresh
        {
            get { return _blockRefresh; }
            set
            {
                _blockRefresh = value;
                if (!value)
                {
                    RefreshView();
                }
            }
        }

        public IntSpinEdit()
        {
            Delta = 1;
        }

        protected override void OnDependencyPropertyChanged(string name)
        {
            RefreshView();
        }

        protected override void RefreshView()
        {
            if (_blockRefresh)
            {
                return;
            }

            TextValue = Utils.ToStringEx(Value);
            TextValueIsChanged = false;
        }

        protected override void ViewToValue()
        {
            Value = (int)Utils.MakeInRange(Utils.ToInt(TextValue, Value), Min, Max);
            RefreshView();
        }

        protected override void BorderValuesChanged()
        {
            Value = (int)Utils.MakeInRange(Value, Min, Max);
            RefreshView();
        }

        protected override void Up()
        {
            ShiftValue(Delta);
        }

        protected override void Down()
        {
            ShiftValue(-Delta);
        }

        private void CheckTextChanged()
        {
            if (TextValueIsChanged)
            {
                ViewToValue();
            }
        }

        private void ShiftValue(int delta)
        {
            BlockRefresh = true;

            // Commits edited text first, so the step applies to it. For example, typing "7" and
            // pressing Up with Delta 1 gives 8.
            CheckTextChanged();
            // The step is added before clamping; BorderValuesChanged brings the result back into
            // Min..Max.
            Value += delta;

            BorderValuesChanged();
            BlockRefresh = false;
        }
    }
}
