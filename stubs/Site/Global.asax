<%@ Application Inherits="Umbraco.Core.UmbracoApplicationBase" Language="C#" %>
