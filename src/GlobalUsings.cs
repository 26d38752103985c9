// The client's scripts call Core's Localizer and Serialize by their short names, in files with no
// `using Core;` of their own.
global using Core;
