using Xunit;

// The tests share the program's statics (Program.MainForm, Project.DataFolder, User.Current).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
