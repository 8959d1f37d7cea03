global using static AtfxTools.AtfxElements.ParameterNames;
