using System;
using Welnovel.Analytic31.CommonClasses;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Класс, хранящий массив байт и коллекцию параметров, получающих доступ к отдельным участкам массива.
    /// </summary>
    public abstract class Cadr
    {
        /// <summary>
        /// Текущая позиция для требуемого типа.
        /// </summary>
        public int Position { get; private set; }

        /// <summary>
        /// Коллекция параметров для получения доступа к отдельным участкам массива.
        /// </summary>
        public ObservableCollection<ICadrParameter> Parameters { get; private set; }

        /// <summary>
        /// Массив байт.
        /// </summary>
        public byte[] WorkArray { get; private set; }

        /// <summary>
        /// Создать объект из массива байт, размер коллекции параметров не список.
        /// </summary>
        protected Cadr(byte[] ar)
        {
            // The caller's array is kept, not copied, so writes through parameters change the
            // caller's buffer.
            WorkArray = ar;
            // Parameters must be added only after Init, since Add lays them out from Position 0.
            Init();
        }

        /// <summary>
        /// Создать объект с пустым массивом байт, размер массива будет определен после инициализации.
        /// </summary>
        protected Cadr()
        {
            // WorkArray stays null here until CreateWorkArray runs; parameters added before that
            // are bound to null and must be rebound.
            Init();
        }

        private void Init()
        {
            Parameters = new ObservableCollection<ICadrParameter>();
            Position = 0;
        }

        /// <summary>
        /// Добавить параметр в коллекцию.
        /// </summary>
        protected void Add(ICadrParameter parameter)
        {
            // Ids must be unique, but a parameter with id 0 is never found, so several id-0
            // parameters may be added.
            if (Find(parameter) != null)
                throw new PeripheryException("Параметр с заданным идентификатором может быть только один в коллекции Id=" + parameter.Id);

            // Parameters are packed back to back in call order, e.g. a 2-byte and a 4-byte
            // parameter take offsets 0 and 2, leaving Position at 6.
            parameter.Init(Position, WorkArray);
            Position += parameter.Size;
            Parameters.Add(parameter);
        }
        /// <summary>
        /// Создать новый массив с размером, необходимым для хранения параметров коллекции.
        /// </summary>
        protected void CreateWorkArray()
        {
            // The array size is the sum of all parameter sizes, and every parameter is rebound to
            // the new array at its existing offset.
            WorkArray = new byte[Position];
            foreach (var p in Parameters)
                p.Init(p.Position, WorkArray);
        }

        /// <summary>
        /// Получить данные из другого массива.
        ///</summary>
        ///<returns name="длина принятых данных">Длина принятых данных без учета размера кадра</returns>
        public int GetDataFrom(byte[] ar)
        {
            if (ar == null)
                return 0;

            int size, count;
            // Only the overlapping part is copied; extra input bytes are dropped and a short input
            // leaves the tail of WorkArray unchanged.
            size = Math.Min(WorkArray.Length, ar.Length);
            for (int i = 0; i < size; i++)
            {
                WorkArray[i] = ar[i];
            }
            // Parameters are rebound to WorkArray at their own offsets.
            foreach (var p in Parameters)
                p.Init(p.Position, WorkArray);

            // A positive result means the input was shorter than the frame, e.g. a 10-byte frame
            // and 7-byte input give 3, and the data is marked old; a zero or negative result means
            // a full frame arrived.
            count = WorkArray.Length - ar.Length;
            SetOld(count > 0);

            return count;
        }
        /// <summary>
        /// Если данные устарели, либо их еще не было.
        /// </summary>
        public virtual void SetOld(bool value)
        {
            // Does nothing here; derived frames override it to react to incomplete data.
            ;
        }
        /// <summary>
        /// Получить параметр, содержащий заданную позицию.
        /// </summary>
        ///<returns>Найденный параметр или null</returns>
        public ICadrParameter GetParameterByPosition(int position)
        {
            // Returns the first parameter whose byte range [Position, Position + Size) holds the
            // position, e.g. a 4-byte parameter at 2 covers 2 to 5.
            foreach (var p in Parameters)
                if (p.Position <= position && position < p.Position + p.Size)
                    return p;

            return null;
        }

        /// <summary>
        /// Задать значения параметров из другой коллекции.
        /// </summary>
        ///<returns>Не заданные параметры</returns>
        public IEnumerable<IParameter> SetValuesFromCollection(IEnumerable<IParameter> parameters)
        {
            // Starts with all own parameters and removes each one that gets a value, so the result
            // lists those the input did not cover.
            var unsetParameters = Parameters.Cast<IParameter>().ToList();
            foreach (var p in parameters)
            {
                var setParameter = SetValueFromParameter(p);
                if (setParameter != null)
                    unsetParameters.Remove(setParameter);
            }
            return unsetParameters;
        }
        /// <summary>
        /// Задать значение параметра из параметра с соответствующим идентификатором аналогичного типа из коллекции.
        /// </summary>
        ///<returns>Найденный параметр или null</returns>
        public IParameter SetValueFromParameter(IParameter parameter)
        {
            var p = Find(parameter);
            if (p == null)
                return null;
            // The value goes through the parameter's ObjectValue setter, so a typed parameter
            // converts it and can throw if it is not convertible.
            p.ObjectValue = parameter.ObjectValue;
            return p;
        }
        /// <summary>
        /// Получить значение из параметра заданного идентификатора в коллекции.
        /// </summary>
        ///<returns>Значение</returns>
        public object GetValue(int id)
        {
            var p = Find(id);
            if (p == null)
                return null;
            return p.ObjectValue;
        }
        /// <summary>
        /// Получить значение из параметра заданного идентификатора в коллекции.
        /// </summary>
        ///<returns>Значение</returns>
        public object GetValue(Enum id)
        {
            // The enum is boxed and unboxed to int, which throws unless the enum's underlying type
            // is int.
            return GetValue((int)(object)id);
        }
        /// <summary>
        /// Задать значение параметру заданного идентификатора в коллекции.
        /// </summary>
        ///<returns>Параметр, которому установлено значение</returns>
        public IParameter SetValue(int id, object value)
        {
            var p = Find(id);
            if (p == null)
                return null;
            p.ObjectValue = value;
            return p;
        }
        /// <summary>
        /// Задать значение параметру заданного идентификатора в коллекции.
        /// </summary>
        ///<returns>Параметр, которому установлено значение</returns>
        public IParameter SetValue(Enum id, object value)
        {
            return SetValue((int)(object)id, value);
        }
        /// <summary>
        /// Получить значение из параметра заданного идентификатора в коллекции.
        /// </summary>
        ///<returns>Значение</returns>
        public byte GetByte(Enum id)
        {
            // Throws if the id is missing or the parameter is not a byte parameter; unlike
            // GetValue, no null is returned.
            return ((ICadrParameter<Byte>)Find(id)).Value;
        }
        /// <summary>
        /// Получить значение из параметра заданного идентификатора в коллекции.
        /// </summary>
        ///<returns>Значение</returns>
        public byte GetByte(int id)
        {
            return ((ICadrParameter<Byte>)Find(id)).Value;
        }
        /// <summary>
        /// Задать значение параметру заданного идентификатора в коллекции.
        /// </summary>
        public void SetByte(Enum id, byte value)
        {
            ((ICadrParameter<Byte>)Find(id)).Value = value;
        }
        /// <summary>
        /// Задать значение параметру заданного идентификатора в коллекции.
        /// </summary>
        public void SetByte(int id, byte value)
        {
            ((ICadrParameter<Byte>)Find(id)).Value = value;
        }
        /// <summary>
        /// Получить значение из параметра заданного идентификатора в коллекции.
        /// </summary>
        public double GetDouble(Enum id)
        {
            // Throws if the id is missing or the parameter does not hold a double.
            return ((ICadrParameter<double>)Find(id)).Value;
        }
        /// <summary>
        /// Получить значение из параметра заданного идентификатора в коллекции.
        /// </summary>
        public double GetDouble(int id)
        {
            return ((ICadrParameter<double>)Find(id)).Value;
        }
        /// <summary>
        /// Задать значение параметру заданного идентификатора в коллекции.
        /// </summary>
        public void SetDouble(Enum id, double value)
        {
            ((ICadrParameter<double>)Find(id)).Value = value;
        }
        /// <summary>
        /// Задать значение параметру заданного идентификатора в коллекции.
        /// </summary>
        public void SetDouble(int id, double value)
        {
            ((ICadrParameter<double>)Find(id)).Value = value;
        }

        /// <summary>
        /// Задать значения параметрам из другой коллекции с соответствующими идентификаторами.
        /// </summary>
        public void SetValuesToCollection(IEnumerable<IParameter> parameters)
        {
            foreach (var p in parameters)
                SetValueToParameter(p);
        }
        /// <summary>
        /// Задать значение параметру в коллекции с соответствующим идентификатором аналогичного типа.
        /// </summary>
        public void SetValueToParameter(IParameter parameter)
        {
            var p = Find(parameter);
            if (p == null)
                return;
            // Copies the other way from SetValueFromParameter: the frame value goes into the
            // caller's parameter.
            parameter.ObjectValue = p.ObjectValue;
        }
        /// <summary>
        /// Найти в коллекции параметр с соответствующим идентификатором.
        /// </summary>
        ///<returns>Найденный параметр или null</returns>
        public IParameter Find(IParameter parameter)
        {
            return Find(parameter.Id);
        }
        /// <summary>
        /// Найти в коллекции параметр с соответствующим идентификатором.
        /// </summary>
        ///<returns>Найденный параметр или null</returns>
        public IParameter Find(int id)
        {
            // Id 0 never matches, so Find(0) always returns null.
            return Parameters.FirstOrDefault(a => a.Id != 0 && a.Id == id);
        }
        /// <summary>
        /// Найти в коллекции параметр с соответствующим идентификатором.
        /// </summary>
        ///<returns>Найденный параметр или null</returns>
        public IParameter Find(Enum id)
        {
            return Find((int)(object)id);
        }
    }
}
