/*
 * Turns a method into device byte code by compiling its enabled stages in order. It uses
 * ASCompiler for most types and the head-space UASCompiler for AS3DU. The last compiler's text
 * goes into the static TextMethod, and the last UAS compiler into UASComiler, so each compile
 * overwrites what the previous one left.
 */
using Welnovel.Panel.Periphery.ASCommon;
using System.IO;
using ASHeadSpace = Welnovel.Panel.Periphery.ASHeadSpace;

namespace Welnovel.Panel.Periphery.AS2M
{
    public static class Compiler
    {
        /// <summary>
        /// Комманд для AS2M
        /// </summary>
        public static string TextMethod = null;

        public static Stream Compile(ASMethod<AS2MStage> method, bool buildText, int startChannel)
        {
            var compiler = new ASCompiler
            {
                BuildTextMethod = buildText
            };
            compiler.StartSequence();

            // Disabled stages emit nothing; enabled ones are compiled in method order between
            // StartSequence and Finish.
            foreach (var stage in method.Stages)
                if (stage.IsEnabled)
                    stage.Compile(compiler, startChannel);

            compiler.Finish();

            TextMethod = compiler.TextMethod;

            return compiler.CompiledStream;
        }

        public static ASHeadSpace.UASCompiler UASComiler { get; set; }

        public static Stream CompileUAS(ASMethod<AS2MStage> method, int startChannel)
        {
            var compiler = new ASHeadSpace.UASCompiler();
            UASComiler = compiler;
            compiler.StartSequence();

            foreach (var stage in method.Stages)
                if (stage.IsEnabled)
                    stage.Compile(compiler, startChannel);

            compiler.Finish();

            TextMethod = "UASCompiler";

            return compiler.Stream;
        }

        public static byte[] CompileToByteArray(ASMethod<AS2MStage> method, bool buildText, int startChannel)
        {
            // If the chosen compiler's stream is not a MemoryStream, the result is an empty array
            // rather than null.
            var memoryStream = ((ASStatic.Config.ASType == ASType.AS3DU) ? CompileUAS(method, startChannel) : Compile(method, buildText, startChannel)) as MemoryStream;

            if (memoryStream == null)
                return new byte[] { };

            memoryStream.Position = 0;
            return memoryStream.ToArray();
        }
    }
}
