<%@ Page Language="C#" Inherits="umbraco.presentation.CreateDialog" %>
