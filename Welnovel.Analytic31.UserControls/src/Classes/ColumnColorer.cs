/*
 * Plain data holders. ColumnColorer groups CT entries under a Key. Each CT carries a color stored
 * as an int, a sequential-execution flag, and arrays of condition expressions and logics.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class ColumnColorer
    {
        #region Конструкторы

        public ColumnColorer()
        {
            // Items starts as an empty list rather than null.
            Items = new List<CT>();
        }

        #endregion

        #region Свойства

        public string Key { get; set; }
        public List<CT> Items { get; set; }

        #endregion
    }

    public class CT
    {
        #region Свойства

        public int Color { get; set; }
        public bool SequentialExecution { get; set; }
        public ConditionExpression[] Expressions { get; set; }
        public ConditionLogic[] Logics { get; set; }

        #endregion
    }
}
