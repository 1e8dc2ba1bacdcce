using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Welnovel.Common.CadrWrapper
{
    /// <summary>
    /// Base for a frame layout: subclasses call Add for each field in order, so each field's offset
    /// is the sum of the sizes added before it.
    /// </summary>
    public abstract class Cadr
    {
        /// <summary>
        /// Параметры кадра
        /// </summary>
        public ObservableCollection<ICadrParameter> Parameters { get; private set; }
        /// <summary>
        /// Данные кадра
        /// </summary>
        public byte[] WorkArray { get; private set; }
        /// <summary>
        /// Running end offset of the layout; after the last Add it equals the total frame length in
        /// bytes.
        /// </summary>
        public int Position { get; private set; }

        /// <summary>
        /// Fields added later are bound to this array, so it must be at least as long as the final
        /// Position.
        /// </summary>
        protected Cadr(byte[] ar)
        {
            WorkArray = ar;
            Init();
        }

        /// <summary>
        /// WorkArray stays null until CreateWorkArray or GetDataFrom is called, so fields must not
        /// be read or written before that.
        /// </summary>
        protected Cadr()
        {
            Init();
        }

        /// <summary>
        /// Инициализация кадра
        /// </summary>
        private void Init()
        {
            Parameters = new ObservableCollection<ICadrParameter>();
            Position = 0;
        }
        
        /// <summary>
        /// Добавляет шаблон параметра кадра
        /// </summary>
        /// <param name="parameter">Шаблон параметра кадра</param>
        protected void Add(ICadrParameter parameter)
        {
            // Ids must be unique, but Find ignores Id 0, so any number of fields with Id 0 can be
            // added.
            if (Find(parameter) != null)
                throw new Exception("Параметр с заданным идентификатором может быть только один в коллекции Id=" + parameter.Id);
            // Offset is taken before Position advances: after a 2-byte and a 4-byte field, the
            // next field starts at 6.
            parameter.Init(Position, WorkArray);
            Position += parameter.Size;
            Parameters.Add(parameter);
        }

        /// <summary>
        /// Call after all Add calls; the array is sized from Position, so fields added afterwards
        /// would fall outside it.
        /// </summary>
        protected void CreateWorkArray()
        {
            WorkArray = new byte[Position];
            foreach (var item in Parameters)
                item.Init(item.Position, WorkArray);
        }

        /// <summary>
        /// Rebinds every field to the given array without copying it, so later writes through the
        /// fields change the caller's array.
        /// </summary>
        public void GetDataFrom(byte[] ar)
        {
            WorkArray = ar;
            foreach (var item in Parameters)
                item.Init(item.Position, WorkArray);
        }

        /// <summary>
        /// Определяе находится ли байт в массиве данных в диапазоне
        /// и возвращает шаблон параметра
        /// </summary>
        /// <param name="position">Позиция в массиве данных</param>
        /// <returns>Шаблон параметра находящийся в данной позиции</returns>
        public ICadrParameter GetParameterByPosition(int position)
        {
            // Linear search; returns the first field whose byte range covers the position, or null
            // past the end of the layout.
            foreach (var item in Parameters)
                if (item.Position <= position && 
                    position < item.Position + item.Size)
                    return item;
            return null;
        }

        /// <summary>
        /// Переносит значения заданных параметров в кадр
        /// и возвращает параметры кадра, не вошедшие в заданный набор
        /// </summary>
        /// <param name="parameters">Параметры, значения которых переносятся в кадр</param>
        /// <returns></returns>
        public IEnumerable<IParameter> GetValuesFromCollection(IEnumerable<IParameter> parameters)
        {
            // Starts with every frame field; each one that receives a value is removed, leaving
            // the fields not covered by the input.
            List<IParameter> result = ((IEnumerable<IParameter>) Parameters).ToList();
            foreach (IParameter par in parameters)
            {
                IParameter par2 = GetValueFromParameter(par);
                if (par2 != null)
                {
                    result.Remove(par2);
                }
            }
            return result;
        }

        /// <summary>
        /// Переносит значение переменной в соответствующий параметр кадра
        /// </summary>
        /// <param name="parameter">Переменная</param>
        /// <returns></returns>
        public IParameter GetValueFromParameter(IParameter parameter)
        {
            // Unmatched ids, including Id 0, are skipped and report null.
            var ret = Find(parameter);
            if (ret == null)
                return null;
            // The value is converted to the field's type and written straight into the frame
            // bytes.
            ret.ObjectValue = parameter.ObjectValue;
            return ret;
        }

        public void SetValuesToCollection(IEnumerable<IParameter> parameters)
        {
            foreach (IParameter par in parameters)
                SetValueToParameter(par);
        }

        /// <summary>
        /// Copies the other way, from the frame into the given parameter; parameters with no
        /// matching Id keep their value.
        /// </summary>
        public void SetValueToParameter(IParameter parameter)
        {
            var ret = Find(parameter);
            if (ret == null)
                return;
            parameter.ObjectValue = ret.ObjectValue;
        }

        /// <summary>
        /// Поиск параметра в шаблоне кадра по идентификатору
        /// </summary>
        /// <param name="parameter">Параметр с искомым Id</param>
        /// <returns></returns>
        public IParameter Find(IParameter parameter)
        {
            return Find(parameter.Id);
        }

        /// <summary>
        /// Поиск параметра в шаблоне кадра по идентификатору
        /// </summary>
        /// <param name="id">Id искомого параметра</param>
        /// <returns></returns>
        public IParameter Find(int id)
        {
            // Id 0 is treated as "no id" and never matches, even when searching for 0.
            return Parameters.FirstOrDefault(a => a.Id != 0 && a.Id == id);
        }

        public string ToString(Func<int, string> idConverter)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var param in Parameters)
            {
                // One line per field: "+offset|size name=value", for example "+6|4 Speed=1.5".
                var str = string.Format("+{3}|{0} {1}={2}", param.Size, idConverter(param.Id), param.ObjectValue, param.Position);
                // Zero bytes from padded fixed strings are shown as spaces so the text stays
                // readable.
                sb.AppendLine(str.Replace('\0', ' '));
            }
            return sb.ToString();
        }
    }
}
