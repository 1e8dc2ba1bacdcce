using System;
using System.IO;
using Welnovel.Common.CadrWrapper;
using Welnovel.CommonSettingsLibrary;
using Xunit;

namespace Welnovel.Base.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void RegisteredValueIsSavedAndLoadedBack()
        {
            var file = Path.GetTempFileName();
            try
            {
                var saved = 12.5;
                var storage = new CSLUniversalStorage();
                // The key ties a getter and setter together. Load passes the value as object,
                // hence the cast.
                storage.Register("Tests_FontSize", () => saved, value => saved = (double)value);
                storage.Save(file);

                var loaded = 0.0;
                var other = new CSLUniversalStorage();
                other.Register("Tests_FontSize", () => loaded, value => loaded = (double)value);
                // A separate storage reads the value back only through the registered name.
                other.Load(file);

                Assert.Equal(12.5, loaded);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // A value the serializer cannot write (a TimeSpan setting) fails the save; the settings
        // saved before stay in the file.
        [Fact]
        public void FailedSaveKeepsTheSettingsSavedBefore()
        {
            var file = Path.GetTempFileName();
            try
            {
                var saved = 12.5;
                var storage = new CSLUniversalStorage();
                storage.Register("Tests_FontSize", () => saved, value => saved = (double)value);
                storage.Save(file);
                // TimeSpan is the value the serializer cannot write, so this second Save fails.
                storage.Register("Tests_Interval", () => TimeSpan.FromSeconds(5), value => { });
                storage.Save(file);

                var loaded = 0.0;
                var other = new CSLUniversalStorage();
                other.Register("Tests_FontSize", () => loaded, value => loaded = (double)value);
                other.Load(file);

                // 12.5 is what the first Save left in the file.
                Assert.Equal(12.5, loaded);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Fields lie in the order they are added: short Code takes bytes 0–1 and float Speed takes
        /// bytes 2–5, 6 in all. CreateWorkArray must come after the last Add.
        /// </summary>
        class TestCadr : Cadr
        {
            public readonly ShortParameter Code = new ShortParameter(1);
            public readonly FloatParameter Speed = new FloatParameter(2);

            public TestCadr()
            {
                Add(Code);
                Add(Speed);
                CreateWorkArray();
            }
        }

        class Value : IParameter
        {
            public int Id { get; set; }
            public object ObjectValue { get; set; }
        }

        [Fact]
        public void CadrFieldsLieAtTheirOffsets()
        {
            var cadr = new TestCadr();
            // Values are matched to fields by Id, not by position.
            cadr.GetValuesFromCollection(new IParameter[] { new Value { Id = 1, ObjectValue = (short)7 }, new Value { Id = 2, ObjectValue = 1.5f } });

            Assert.Equal(6, cadr.WorkArray.Length);
            // BitConverter reads in the machine's byte order, the same order the work array is
            // checked in.
            Assert.Equal((short)7, BitConverter.ToInt16(cadr.WorkArray, 0));
            Assert.Equal(1.5f, BitConverter.ToSingle(cadr.WorkArray, 2));
        }

        enum Valve { Closed, Open, Purge }

        class ValveCadr : Cadr
        {
            public readonly ByteEnumParameter<Valve> State = new ByteEnumParameter<Valve>(1);

            public ValveCadr()
            {
                Add(State);
                CreateWorkArray();
            }
        }

        [Fact]
        public void CadrEnumFieldTakesANumber()
        {
            var cadr = new ValveCadr();
            // An int 2 maps to Purge and is stored as the single byte 2.
            cadr.GetValuesFromCollection(new IParameter[] { new Value { Id = 1, ObjectValue = 2 } });

            Assert.Equal(Valve.Purge, cadr.State.Value);
            Assert.Equal(2, cadr.WorkArray[0]);
        }
    }
}
