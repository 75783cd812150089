using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework;

namespace Grappling_Game
{
    /// <summary>
    /// Represents a list of files in a folder.
    /// </summary>
    public class UIFilePicker : UIObject
    {
        private UIScrollView fileList;
        /// <summary>
        /// Parallel to the file buttons, same order, so a file button can be mapped back to the
        /// real file name.
        /// </summary>
        private string[] fileNames; //true file names with their extensions

        public string CurrentDir { get; set; }

        private readonly bool allowNavigation;
        private readonly bool hideFileExtensions;
        /// <summary>
        /// Extensions are stored with a leading "." and compared case-insensitively; null accepts
        /// every file.
        /// </summary>
        private readonly string[] allowedExtensions; //null indicates allowing all

        private readonly OnFileSelected onFileSelected;
        private readonly FilenameOptions filenameReturnSetting;

        public UIFilePicker(int xPos, int yPos, int width, int maxVisibleOptions,
            string directoryPath, OnFileSelected onFileSelected,
            bool allowNavigation = false,
            bool hideFileExtensions = true, FilenameOptions filenameReturnSetting = FilenameOptions.Name, params string[] allowedExtensions)
            //PANE initialization
            : base(null, xPos, yPos, width, 
            (int)(maxVisibleOptions * new UITextButton("Test").Size.Y), 
            Color.White)
        {
            //check the extensions list and add "." if it's missing:
            //if empty, don't do anything
            if (allowedExtensions == null || allowedExtensions.Length == 0) 
            {
                this.allowedExtensions = null;
            }
            else
            {
                this.allowedExtensions = allowedExtensions;
                //for each extension in the list, see if it starts with a "."
                //if not, prepend a "." to it
                for (int i = 0; i < this.allowedExtensions.Length; i++)
                {
                    // An empty string in the extension list would throw here, because index 0 is
                    // read.
                    if (this.allowedExtensions[i][0] != '.')
                    {
                        // Writes into the caller's params array, so an array passed in directly is
                        // changed in place.
                        this.allowedExtensions[i] = "." + this.allowedExtensions[i];
                    }
                }
            }

            //replace all '/' and '\' with the OS filepath delimiter (OSInfo.FilepathDelimiter)
            directoryPath = directoryPath.Replace('/', OSInfo.FilepathDelimiter).Replace('\\', OSInfo.FilepathDelimiter);

            //check for improper paths
            if (!Directory.Exists(directoryPath))
            {
                throw new DirectoryNotFoundException("The directory path given does not refer to an existing directory!");
            }

            this.allowNavigation = allowNavigation;
            this.hideFileExtensions = hideFileExtensions;
            this.onFileSelected = onFileSelected;
            this.filenameReturnSetting = filenameReturnSetting;

            //all data should be checked by now; initialize:
            Init(xPos, yPos, width, 
                (int)this.Rect.Height + maxVisibleOptions, //padding for the maxNumVisible
                directoryPath);
        }

        //used in the constructor
        //(also used when clicking on a directory to navigate, and when clicking on the ".." option)
        private void Init(int xPos, int yPos, int width, int scrollViewHeight,
            string directoryPath)
        {
            //apply the new path:
            this.CurrentDir = directoryPath;

            //get the directory:
            string[] filesFound = Directory.GetFiles(directoryPath);

            string[] files; //the actual files with the allowed extensions (or all files, if no allowedExtensions)

            //filter out the forbidden filetypes, if there are any:
            if (allowedExtensions == null)
            {
                //order the file names by order of *file type* so we don't have to worry:
                files = Utility.OrderAlphabetically(filesFound, false);
            }
            else
            {
                List<string> allowedFiles = new List<string>();
                for (int i = 0; i < filesFound.Length; i++)
                {
                    if (FileIsAllowed(filesFound[i]))
                    {
                        allowedFiles.Add(filesFound[i]);
                    }
                }
                files = Utility.OrderAlphabetically(allowedFiles.ToArray(), false);
            }
            
            UITextButton[] options_directories = null;

            #region ".." and Directories
            if (allowNavigation)
            {
                //get the directories in the file path:
                string[] dirs = Utility.OrderAlphabetically(Directory.GetDirectories(directoryPath), false);

                Color dirNameColor = Color.Lerp(Color.CadetBlue, Color.LightGray, 0.6f);
                // ".." is shown only when the current folder has a parent, and always comes first.
                if (Directory.GetParent(CurrentDir) != null) //if there's a parent, include a ".." option in the options list
                {
                    options_directories = new UITextButton[dirs.Length + 1];
                    options_directories[0] = new UITextButton("..", OnDirectoryPick, 0, 0, true);
                    options_directories[0].Size = new Vector2(width - 10, options_directories[0].Size.Y);
                    options_directories[0].ColorTint = dirNameColor;
                }
                else //otherwise, leave that whole thing out of the options list
                {
                    options_directories = new UITextButton[dirs.Length];
                }

                // 1 when ".." is in slot 0, so the folder buttons start at index 1.
                int directoryIndexOffset = options_directories.Length == dirs.Length ? 0 : 1;
                for (int i = 0; i < dirs.Length; i++)
                {
                    string directoryName = dirs[i].Substring(dirs[i].LastIndexOf(OSInfo.FilepathDelimiter) + 1);
                    options_directories[i + directoryIndexOffset] = new UITextButton(directoryName, OnDirectoryPick, 0, 0, true);
                    // Size.Y is read from index i, not i + offset; all buttons are built the same
                    // way, so the heights match.
                    options_directories[i + directoryIndexOffset].Size = new Vector2(width - 10, options_directories[i].Size.Y);
                    options_directories[i + directoryIndexOffset].ColorTint = dirNameColor;
                }
            }
            #endregion
            
            //make an option for each file, assigning their buttons to OnOptionPick:
            UITextButton[] options_files = new UITextButton[files.Length];
            fileNames = new string[options_files.Length];

            for (int i = 0; i < files.Length; i++)
            {
                string filenameDisplay = files[i].Substring(files[i].LastIndexOf(OSInfo.FilepathDelimiter) + 1);
                fileNames[i] = filenameDisplay;
                if (hideFileExtensions)
                {
                    int lastPeriod = filenameDisplay.LastIndexOf('.');
                    // lastPeriod > 0 keeps names like ".config" whole instead of cutting them to
                    // an empty string.
                    if (lastPeriod > 0) //*.ext (a file with no name and one with a '.' first are weird cases and are supported if no extension hiding)
                    {
                        filenameDisplay = filenameDisplay.Substring(0, lastPeriod);
                    }
                }
                options_files[i] = new UITextButton(filenameDisplay, OnFilePick, 0, 0, true);
                options_files[i].Size = new Vector2(width - 10, options_files[i].Size.Y);
            }

            //finally, concatenate the directory and file buttons if needed, or else
            //just use the file buttons directly as the scroll view objects
            UITextButton[] uiobjects;
            if (allowNavigation)
            {
                // Folders are listed before files.
                uiobjects = new UITextButton[options_directories.Length + options_files.Length];
                for (int i = 0; i < options_directories.Length; i++)
                {
                    uiobjects[i] = options_directories[i];
                }
                for (int i = options_directories.Length; i < uiobjects.Length; i++)
                {
                    uiobjects[i] = options_files[i - options_directories.Length];
                }
            }
            else
            {
                uiobjects = options_files;
            }

            //finally assign the scroll view object:
            fileList = new UIScrollView(xPos, yPos, width, scrollViewHeight, //include some padding for the max displayed value
                Color.LightGray, true, false, true, uiobjects);
        }

        private bool FileIsAllowed(string filename)
        {
            int lastPeriod = filename.LastIndexOf('.');
            if (lastPeriod < 0)
            {
                return false;
            }
            return AllowsExtension(filename.Substring(lastPeriod));
        }

        private bool AllowsExtension(string extension)
        {
            if (allowedExtensions == null)
            {
                return true;
            }

            //copy the method from Init() but then check to see if the given value is in the list:
            if (extension[0] != '.')
            {
                extension = "." + extension;
            }

            for (int i = 0; i < allowedExtensions.Length; i++)
            {
                if (allowedExtensions[i].ToLower() == extension.ToLower()) return true;
            }
            return false;
        }

        #region OnClick Methods

        private void OnDirectoryPick(UIButton b)
        {
            UITextButton buttonSelected = (UITextButton)b;
            //check to see if the selected directory is "..", in which case the parent directory should be found
            if (buttonSelected.Text == "..")
            {
                //get the parent directory:
                string parent;
                int index = this.CurrentDir.TrimEnd(OSInfo.FilepathDelimiter).LastIndexOf(OSInfo.FilepathDelimiter); //find the last '\\' index, past a trailing one, and cut from there
                // Cutting at the last delimiter gives the parent path; GetParent is used only when
                // no delimiter is present.
                if (index != -1)
                {
                    parent = CurrentDir.Substring(0, index);
                }
                else
                {
                    parent = Directory.GetParent(CurrentDir).FullName;
                }

                //this occurs for directories like: "D:" whose parent is "D:\", but no '\\' is found (since Directory.GetParent doesn't need an OS-specific delimiter)
                if (parent == "")
                {
                    parent += OSInfo.FilepathDelimiter; //make sure to append a '\\' to the beginning
                }

                //reinitialize this UIFilePicker from the perspective of the parent
                Init((int)Rect.X, (int)Rect.Y, (int)Rect.Width, (int)fileList.Rect.Height, //ignore initial padding
                    parent); //explore the parent fold
            }
            else //insert the chosen directory into the full path and repeat the process
            {
                string newdir = this.CurrentDir;
                // Avoids a double delimiter when CurrentDir is a root that already ends in one.
                if (!this.CurrentDir.EndsWith(OSInfo.FilepathDelimiter.ToString())) //add on the initial '\\' if the user didn't give it in
                {
                    newdir += OSInfo.FilepathDelimiter;
                }
                newdir += buttonSelected.Text;

                //reinitialize this UIFilePicker from the perspective of the chosen directory
                Init((int)Rect.X, (int)Rect.Y, (int)Rect.Width, (int)fileList.Rect.Height, //ignore initial padding
                    newdir); //explore that fold
            }

            Start(); //make sure those new objects get started up
        }

        private void OnFilePick(UIButton b)
        {
            //deactivate this UIFilePicker
            IsActive = false;

            //get the selected filename
            string filenameSelected = ((UITextButton)b).Text;

            //depending on some args, locate the file again, but in a more robust method (via fileNames)
            string trueFilename = null;
            if (hideFileExtensions)
            {
                //find the clicked button among the file buttons, which come last in the list and in the order of fileNames
                for (int i = 0; i < fileNames.Length; i++)
                {
                    if (fileList.Items[fileList.Items.Length - fileNames.Length + i] == b)
                    {
                        trueFilename = fileNames[i];
                        break;
                    }
                }
            }
            else
            {
                trueFilename = filenameSelected;

                //send the simple filename if that's what is wanted...
                int lastPeriod = filenameSelected.LastIndexOf('.');
                if (lastPeriod > 0) //*.ext (a file with no name and one with a '.' first are weird cases and are supported if no extension hiding)
                {
                    filenameSelected = filenameSelected.Substring(0, lastPeriod);
                }
            }

            string returnString = null;
            switch (filenameReturnSetting)
            {
                case FilenameOptions.FullPath:
                    returnString = CurrentDir;
                    if (!CurrentDir.EndsWith(OSInfo.FilepathDelimiter.ToString())) //add on the initial '\\' if the user didn't give it in
                    {
                        returnString += OSInfo.FilepathDelimiter;
                    }
                    returnString += trueFilename;
                    break;
                case FilenameOptions.Name:
                    returnString = trueFilename;
                    break;
                case FilenameOptions.NameWithoutExtension:
                    returnString = filenameSelected;
                    break;
            }

            //return the selected filename (which could be a full path or just a simple name, depending on preferences)
            onFileSelected(returnString);
        }

        #endregion

        #region Overrides

        public override void Start()
        {
            fileList.ParentWorld = this.ParentWorld;
            fileList.Start();
        }

        public override void Update()
        {
            if (IsActive)
            {
                //update the fileList by default
                fileList.Update();
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            if (IsActive)
            {
                fileList.Draw(sb);
            }
        }

        #endregion
    }
}
