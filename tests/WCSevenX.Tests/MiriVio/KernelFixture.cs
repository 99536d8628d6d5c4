using System;
using System.IO;
using MiriVio;
using WSBUtility;
using Xunit;

namespace WCSevenX.Tests.MiriVio
{
    /// <summary>
    /// The kernel's global settings as the program sets them up, over a temporary folder.
    /// </summary>
    public class KernelFixture : IDisposable
    {
        public EnviObj Env { get; }

        public KernelFixture()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mirivio" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            Env = new EnviObj { TempPath = dir, ProjectPath = dir, PicPath = "" };
            XGlobalStorage.SetGlobalX(new XGlobalStorage(Env));
        }

        public void Dispose()
        {
            Directory.Delete(Env.TempPath, true);
        }
    }

    [CollectionDefinition("MiriVio")]
    public class KernelCollection : ICollectionFixture<KernelFixture>
    {
    }
}
