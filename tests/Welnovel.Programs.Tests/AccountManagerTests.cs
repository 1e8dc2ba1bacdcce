using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Welnovel.Account.Manager.ViewModels;
using Xunit;

namespace Welnovel.Programs.Tests
{
    // Account.Manager asks for the administrator's login when its window opens: the window's constructor hands the view
    // model's OnLoaded to Loaded. The window is WPF and the login shows WPF dialogs (AccountManager holds WPF windows),
    // which Mono cannot load, so the constructor's code is read from the built program.
    public class AccountManagerTests
    {
        [Fact]
        public void TheWindowAsksForTheLoginWhenItLoads()
        {
            var onLoaded = typeof(MainWindowViewModel).GetMethod("OnLoaded", BindingFlags.Instance | BindingFlags.NonPublic).MetadataToken;
            using (var pe = new PEReader(File.OpenRead(typeof(MainWindowViewModel).Assembly.Location)))
            {
                var metadata = pe.GetMetadataReader();
                var window = metadata.TypeDefinitions.Select(metadata.GetTypeDefinition)
                    .Single(type => metadata.GetString(type.Name) == "MainWindow");
                var constructor = window.GetMethods().Select(metadata.GetMethodDefinition).Single(method => metadata.GetString(method.Name) == ".ctor");
                var il = pe.GetMethodBody(constructor.RelativeVirtualAddress).GetILBytes();
                var addLoaded = metadata.MemberReferences.Single(handle => metadata.GetString(metadata.GetMemberReference(handle).Name) == "add_Loaded");

                // ldftn OnLoaded, then a call of add_Loaded.
                Assert.True(Contains(il, new byte[] { 0xFE, 0x06 }.Concat(BitConverter.GetBytes(onLoaded)).ToArray()));
                Assert.True(Contains(il, BitConverter.GetBytes(MetadataTokens.GetToken(addLoaded))));
            }
        }

        private static bool Contains(byte[] il, byte[] code)
        {
            return Enumerable.Range(0, il.Length - code.Length + 1).Any(i => il.Skip(i).Take(code.Length).SequenceEqual(code));
        }
    }
}
