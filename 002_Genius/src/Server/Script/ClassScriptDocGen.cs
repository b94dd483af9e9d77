/*
 * Builds one documentation page from an array of script method descriptions by filling three text
 * templates taken from Resource: a page body, a per-method card and a per-parameter input row. For
 * each method, generate fills a card's placeholders with the method's name, call syntax,
 * description, input rows, return type and example, then joins the cards into the body's
 * ###card### slot. The page is written to the path given to the constructor, after creating its
 * folder and removing any old file. DescriptionAttribute carries a description, an example, an
 * output description and input descriptions as plain fields.
 */
using Server.TCP;
using System;
using System.IO;
using System.Linq;

namespace Server.Script
{
    class ClassScriptDocGen
    {
        /// <summary>
        /// Loaded once in the constructor; generate only works on copies via Replace, so repeated
        /// calls start from unmodified templates.
        /// </summary>
        private string _tempBody;
        private string _tempCard;
        private string _tempInput;
        private string _filePath;
        public ClassScriptDocGen(string Filepath)
        {
            _filePath = Filepath;
            _tempBody = Resource.docu_body;
            _tempCard = Resource.docu_card;
            _tempInput = Resource.docu_input;

        }

        /// <summary>
        /// Returns false only when the folder cannot be created or the old file cannot be removed;
        /// an empty array still writes the body with an empty card list.
        /// </summary>
        public bool generate(ClassScriptInterface.ScriptMethod[] ScriptMethods)
        {
            string tBody = _tempBody;
            string tCards = "";
            foreach (ClassScriptInterface.ScriptMethod s in ScriptMethods)
            {
                
                string tSyntax = "";
                // Syntax example: return type "bool", name "run", inputs (string a, int b) give
                // "bool Dalberen:run(string a, int b)".
                tSyntax += s.returnParam.type + " ";
                tSyntax += "Dalberen:" + s.methodName+"(";
                string tInputPara = "";
                // This CSS rule goes into ###inputVisibleCSS###, so a card for a method with no
                // parameters hides its inputs section.
                string tInputPreview = "visibility:visible";
                if( s.intputParams.Count == 0)
                    tInputPreview = "visibility:collapse; display:none";
                // Counts the parameters already written, so the separator goes before the second
                // and later ones only: for (a, b) the syntax gains "string a", then ", int b".
                int tLoopCount = 0;
                foreach (ClassScriptInterface.ScriptParameter sp in s.intputParams )
                {
                    
                    string tTempInput = _tempInput;
                    tTempInput = tTempInput.Replace("###inputName###", sp.name);
                    tTempInput = tTempInput.Replace("###inputType###", sp.type);
                    tTempInput = tTempInput.Replace("###inputDescr###", sp.descr);
                    tInputPara += tTempInput;

                    if (tLoopCount > 0)
                        tSyntax += ", ";
                    tSyntax += sp.type + " " + sp.name;
                    tLoopCount++;
                }

                string tCardNew = _tempCard;
                tSyntax += ")";
                tCardNew = tCardNew.Replace("###methodName###", s.methodName);
                tCardNew = tCardNew.Replace("###methodSyntax###", tSyntax);
                tCardNew = tCardNew.Replace("###methodDescr###", s.description);
                // String.Replace fills every occurrence of a placeholder, so a template may use
                // the same one several times.
                tCardNew = tCardNew.Replace("###inputRow###", tInputPara);
                tCardNew = tCardNew.Replace("###outputType###", s.returnParam.type);
                tCardNew = tCardNew.Replace("###outputDescr###", s.returnParam.descr);
                tCardNew = tCardNew.Replace("###example###", s.example);
                tCardNew = tCardNew.Replace("###inputVisibleCSS###", tInputPreview);

                tCards += tCardNew;

            }
            tBody = tBody.Replace("###card###", tCards);
            
            // Resolving to a full path first lets a bare file name such as "doc.html" yield the
            // current directory instead of an empty folder name.
            string dir = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);

                // Checked again after CreateDirectory, so the method can log and return false if
                // the folder still does not exist.
                if ( !Directory.Exists(dir))
                {
                    Console.WriteLine( "Can not create directory " + dir + "!");
                    return false;
                }
            }

            if (File.Exists(_filePath))
            {
                File.Delete(_filePath);
            }
            // Checked again after Delete, so a file that could not be removed is reported instead
            // of written over.
            if (File.Exists(_filePath))
            {
                Console.WriteLine("Can not remove old file " + _filePath + "!");
                return false;
            }
            
            File.WriteAllText(_filePath, tBody);

           
            
            return true;
        }

        public void show()
        {

        }

        
    }

    /// <summary>
    /// Usable on any target; the constructor's trailing params collect zero or more input
    /// descriptions in call order, and none gives an empty array.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute : Attribute
    {
        public string description;
        public string example;
        public string descrOutput;
        public string[] descrInput;

        public DescriptionAttribute(string Description , string Example , string DescrOutput , params string[] DescrInput)
        {
            description = Description;
            example = Example;
            descrOutput = DescrOutput;
            descrInput = DescrInput;
        }
    }
}
