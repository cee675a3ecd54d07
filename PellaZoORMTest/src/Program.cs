/*
 * Starts the main window and, on first use of ORM, builds one shared engine with CustomerClass
 * registered to its mapping helper. The engine's connection event is answered with a fresh Access
 * connection each time.
 */
using System;
using System.Windows.Forms;
using PellaZo.ORM;
using System.Data.OleDb;
using System.IO;

namespace PellaZo.ORM.Test {
   static class Program {
      /// <summary>
      /// 应用程序的主入口点。
      /// </summary>
      [STAThread]
      static void Main() {
         Application.EnableVisualStyles();
         Application.SetCompatibleTextRenderingDefault(false);
         Application.Run(new frmMain());
      }

       public static System.Data.IDbConnection CreateConnection() {
          //创建MS Access 数据库连接对象 
         return new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + Path.Combine(Application.StartupPath , "SkyDemo.mdb" ) + "\"");
       }

       private static ORMEngine myORM = null;
       public static ORMEngine ORM {
           get {
               if (myORM == null) {
                   myORM = new ORMEngine(CreateConnection());
                   myORM.Config.DebugMode = true;
                   myORM.Config.BufferLevel = ORMBufferLevel.PerOperation;
                   myORM.AddType(typeof(CustomerClass));
                   myORM.SetHelper(typeof(CustomerClass), new CustomerClassORMTypeMappingHelper());

                   myORM.OpenConnectionEvent += new ORMEventHandler(myORM_OpenConnectionEvent);
               }

               return myORM;
           }
       }

       /// <summary>
       /// Each raised event gets a new connection to the database file in the application's startup
       /// folder, separate from the one passed to the constructor.
       /// </summary>
       static void myORM_OpenConnectionEvent(object sender, ORMEventArgs args) {
          args.Result = CreateConnection();
       }
   }
}
