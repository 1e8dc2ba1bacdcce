using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography;
using Welnovel.Chromatogram.Manager.Helpers;

namespace Welnovel.Chromatogram.Manager
{
    /// <summary>
    /// Расширение содержит методы для подписи/проверки package и msd файла
    /// </summary>
    public static class PackageMd5Extension
    {
        #region fileds
        //префиксы имен потоков основных поддерживаемых форматов
        /// <summary>
        /// Подпись package
        /// </summary>
        private const string SignStreamName = "Sign";
        /// <summary>
        /// Подпись msd
        /// </summary>
        private const string SignMsdStreamName = "SignMSD";

        //параметры подписи
        /// <summary>
        /// Минимальный размер рандомного массива
        /// </summary>
        private const int MinSignSize = 16;
        /// <summary>
        /// Максимальный размер рандомного массива
        /// </summary>
        private const int MaxSignSize = 50;

        //статические поля
        /// <summary>
        /// Генератор случайных чисел
        /// </summary>
        private static readonly System.Random SysRandom;
        /// <summary>
        /// Псевдо ленивая переменная для расчета хеша суммы потоков (чтобы не создавался для каждого потока)
        /// </summary>
        private static readonly byte[] Hash;
        /// <summary>
        /// Ленивая переменная для вычисления MD5 хешей
        /// </summary>
        private static readonly MD5CryptoServiceProvider Provider;
        #endregion

        #region ctor
        /// <summary>
        /// Static constructor
        /// </summary>
        static PackageMd5Extension()
        {
            // Allocated outside the try so CalcHash has its 16-byte buffer even when creating the
            // MD5 provider fails.
            Hash = new byte[MinSignSize];
            try
            {
                // The seed is Ticks truncated to int.
                SysRandom = new System.Random((int)DateTime.Now.Ticks);
                Provider = new MD5CryptoServiceProvider();
            }
            catch (Exception)
            {
                // With a null Provider, GetHash returns an empty array.
                Provider = null;
            }
        }
        #endregion

        /// <summary>
        /// Шифрует переданные данные
        /// </summary>
        /// <param name="array">Массив байт</param>
        /// <param name="rand">Случайное число</param>
        /// <param name="count">Счетчик</param>
        /// <returns></returns>
        private static byte[] Encrypt(this byte[] array, int rand, int count)
        {
            // Output is xor bytes taken from array, repeated cyclically and XORed with
            // Random.Next(256), followed by the 4 bytes of rand. For example, a 16-byte hash with
            // xor = 20 gives 24 bytes, and bytes 16 to 19 reuse array[0..3]. Verify and VerifyMsd
            // read rand back from the last 4 bytes and call this again.
            Random.Init(rand, ~rand);
            var xor = Random.Next(MinSignSize, MaxSignSize);
            var arr = new byte[xor + sizeof (int)];
            var index = 0;
            // array must not be empty, since index % size divides by its length.
            var size = array.Length;

            // count feeds this second seed, so signing and verifying must pass the same length.
            Random.Init(rand, count);
            for (; index < xor; index++)
            {
                arr[index] = (byte) (array[index%size] ^ Random.Next(256));
            }

            // BitConverter uses machine byte order, and the stored value is read back with
            // BitConverter.ToInt32 the same way.
            var bytes = BitConverter.GetBytes(rand);
            for (var i = 0; i < sizeof(int); i++)
            {
                arr[index++] = bytes[i];
            }
            return arr;
        }

        /// <summary>
        /// Суммирует хеш всех потоков в пакете, пропуская поток подписи.
        /// </summary>
        /// <param name="package">pacote</param>
        /// <param name="signStream">Confira os fluxos de Assinatura</param>
        /// <param name="sumLength">The length of all streams With exception of the stream of Signature</param>
        /// <returns></returns>
        private static byte[] CalcHash(Package package, out Stream signStream, out int sumLength)
        {
            // Returns the shared Hash field itself, which is cleared here and overwritten by the
            // next call. Each stream's MD5 is XORed in, so stream order does not change the
            // result.
            signStream = null;
            sumLength = 0;
            for (var i = 0; i < Hash.Length; i++)
            {
                Hash[i] = 0;
            }

            foreach (var name in package.GetStreamNames())
            {
                var stream = package.GetStream(name);
                // The Sign stream holds the result, so it is excluded. Every other stream,
                // including SignMSD if present, is covered.
                if (name == SignStreamName)
                {
                    signStream = stream; //чек сумму не нужно вычислять
                    continue;
                }

                var hash = GetHash(stream);
                // Each length is cast to int, and the total becomes the count for Encrypt.
                sumLength += (int) stream.Length;

                if (Hash.Length >= MinSignSize)
                {
                    for (var i = 0; i < MinSignSize; i++)
                    {
                        Hash[i] ^= hash[i];
                    }
                }
                else
                {
                    for (var i = 0; i < MinSignSize; i++)
                    {
                        Hash[i] ^= hash[i%Hash.Length];
                    }
                }
            }
            return Hash;
        }

        /// <summary>
        /// Criar um fluxo para o pacote
        /// </summary>
        /// <param name="package">pacote</param>
        /// <param name="name">O nome</param>
        /// <returns></returns>
        private static Stream CreateStream(Package package, string name)
        {
            // CreatePart throws when a part with the same URI exists, so an older stream is
            // deleted first.
            if (package.GetStreamNames().Any(a => a == name)) //удаляем поток с таким же именем если имеется
            {
                package.DeleteStream(name);
            }

            var uri = PackUriHelper.CreatePartUri(new Uri(name, UriKind.Relative));
            var part = package.CreatePart(uri, "application/octet-stream", CompressionOption.NotCompressed);
            if (part == null)
            {
                return null;
            }
            return part.GetStream();
        }

        /// <summary>
        /// Signo msd
        /// </summary>
        /// <param name="package">pacote</param>
        /// <param name="msdFileName">Имя msd файла, соответствующего package</param>
        /// <returns></returns>
        public static bool SignMsd(this Package package, string msdFileName)
        {
            // Returns false when the file is missing or anything throws. The signature goes into
            // the package's SignMSD stream.
            try
            {
                //получаем файл
                if (!File.Exists(msdFileName))
                {
                    return false;
                }

                // ReadWrite sharing lets the file be read while another handle has it open for
                // writing.
                using (var fileStream = new FileStream(msdFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    //подписываем
                    var array = Encrypt(GetHash(fileStream), SysRandom.Next(), (int) fileStream.Length);

                    //сохраняем в package
                    CreateStream(package, SignMsdStreamName).Write(array, 0, array.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Подписывает PackageMef
        /// </summary>
        /// <param name="package">Сам пакет</param>
        /// <returns></returns>
        public static bool Sign(this Package package)
        {
            // A SignMSD stream written after this call is not covered by this signature.
            try
            {
                //вычисляем контрольынную сумму
                package.Flush();
                int sumLength;
                Stream sign;
                //подписываем
                var array = Encrypt(CalcHash(package, out sign, out sumLength), SysRandom.Next(), sumLength);

                // Any existing Sign stream is replaced.
                CreateStream(package, SignStreamName).Write(array, 0, array.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Verifica de Assinatura здесь без контрольной суммы msd. Para a sua visualização VerifyAll
        /// </summary>
        /// <param name="package">pacote</param>
        /// <returns></returns>
        public static bool Verify(this Package package)
        {
            // True only when a Sign stream exists and its bytes equal the recomputed Encrypt
            // output. A missing Sign stream or any exception gives false. The MSD file is not
            // checked here.
            try
            {
                //вычисляем контрольынную сумму
                int sumLength;
                Stream sign;
                var first = CalcHash(package, out sign, out sumLength);
                //получаем цифру
                if (sign != null)
                {
                    var стрим = new MemoryStream();
                    sign.Position = 0;
                    sign.CopyTo(стрим);
                    // The last 4 bytes hold the rand used at signing.
                    стрим.Position = стрим.Length - sizeof(int);
                    var temp = new byte[sizeof (int)];
                    стрим.Read(temp, 0, temp.Length);

                    //шифруем цифру
                    var second = Encrypt(first, BitConverter.ToInt32(temp, 0), sumLength);

                    //сверяем цифры
                    var arr = стрим.GetBuffer();
                    // GetBuffer can be longer than the data, so the length is taken from the
                    // stream, not the buffer.
                    if (second.Length != стрим.Length)
                    {
                        return false;
                    }
                    for (var i = 0; i < second.Length; i++)
                    {
                        if (second[i] != arr[i])
                        {
                            return false;
                        }
                    }
                    
                    return true;
                }
            }
            catch (Exception)
            { /* cannot be */
            }
            return false;
        }

        /// <summary>
        /// Проверяет подпись package и msd файла
        /// </summary>
        /// <param name="package">pacote</param>
        /// <param name="msdFileName">O nome de msd файла</param>
        /// <returns></returns>
        public static bool VerifyAll(this Package package, string msdFileName)
        {
            // The package signature is checked first, and the MSD file is read only when it
            // passes.
            if (!package.Verify())
            {
                return false;
            }

            return package.VerifyMsd(msdFileName);
        }

        /// <summary>
        /// Верифицирует файл msd
        /// </summary>
        /// <param name="package">pacote</param>
        /// <param name="msdFileName">O nome de msd файла</param>
        /// <returns></returns>
        public static bool VerifyMsd(this Package package, string msdFileName)
        {
            try
            {
                //извлекаем sign
                Stream sign;
                try
                {
                    // A SignMSD stream that is missing, whether null or thrown, counts as
                    // unsigned.
                    sign = package.GetStream(SignMsdStreamName);
                }
                catch (Exception)
                {
                    sign = null;
                }

                // A file without a signature, or a signature without a file, fails. When neither
                // is present the check passes.
                if (File.Exists(msdFileName) ^ (sign != null))
                {
                    return false;
                }

                if (sign == null)
                {
                    return true;
                }

                var сток = new MemoryStream();
                sign.Position = 0;
                sign.CopyTo(сток);
                // The last 4 bytes hold the rand used by SignMsd.
                сток.Position = сток.Length - sizeof (int);
                var array = new byte[sizeof (int)];
                сток.Read(array, 0, array.Length);
                //получаем хеш файла
                byte[] img1;
                using (var fileStream = new FileStream(msdFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The file length must match the count used by SignMsd.
                    img1 = Encrypt(GetHash(fileStream), BitConverter.ToInt32(array, 0), (int) fileStream.Length);
                }

                var img2 = сток.GetBuffer();

                if (img1.Length != сток.Length)
                {
                    return false;
                }

                for (var i = 0; i < img1.Length; i++)
                {
                    if (img1[i] != img2[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            { /* cannot be */
            }
            return false;
        }

        /// <summary>
        /// Hash values
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        private static byte[] GetHash(Stream stream)
        {
            try
            {
                // Returns an empty array when Provider is null or hashing throws.
                if (Provider == null)
                {
                    return new byte[0];
                }
                // Rewinds so the whole stream is hashed regardless of earlier reads.
                stream.Position = 0;
                return Provider.ComputeHash(stream);
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Verifica da assinatura по memory stream
        /// </summary>
        /// <param name="stream">O fluxo de</param>
        /// <returns></returns>
        private static bool Verify(MemoryStream stream)
        {
            try
            {
                if (Provider == null)
                {
                    return false;
                }
                var arr = stream.GetBuffer();

                var key = BitConverter.ToInt32(arr, (int) stream.Length - sizeof (int));
                Random.Init(key, ~key);
                var xor = Random.Next(MinSignSize, MaxSignSize);

                var tempLength = (int)stream.Length - xor - sizeof(int);
                var img1 = Encrypt(Provider.ComputeHash(arr, 0, tempLength), key, tempLength);

                if (img1.Length != xor + sizeof (int))
                {
                    return false;
                }

                var index = 0;
                for (var i = tempLength; i < stream.Length; i++)
                {
                    if (img1[index++] != arr[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
