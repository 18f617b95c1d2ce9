using System;
using System.Windows;
using libNOM.io;

namespace NomNom
{
    public static partial class Global
    {
        public static IDatabase GetDatabase()
        {
            return Database ?? throw new ArgumentException( "Method preconditions not met!" );
        }

        public static void Exit()
        {
            Application.Current.MainWindow?.Close();
            Application.Current.Shutdown();
        }
    }
}
