/*
 * Action filter that writes an info log entry before and after each action it decorates, naming
 * the controller and action and tagging the entry with ClassType, through the logger fetched from
 * PluginContainer.
 */
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Models;
using Norvedex.WebServiceFactory.Interfaces;
using System;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;

namespace Norvedex.WebServiceFactory.Owin
{
    public class LogActionFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Passed to the logger as the type the entry belongs to.
        /// </summary>
        public Type ClassType { get; set; }
        public EventLevel Level { get; set; }

        public override void OnActionExecuting(HttpActionContext filterContext)
        {
            this.Log("OnActionExecuting", filterContext.ControllerContext.ControllerDescriptor.ControllerName, filterContext.ActionDescriptor.ActionName);
        }

        public override void OnActionExecuted(HttpActionExecutedContext filterContext)
        {
            this.Log("OnActionExecuted", filterContext.ActionContext.ControllerContext.ControllerDescriptor.ControllerName, filterContext.ActionContext.ActionDescriptor.ActionName);
        }

        private void Log(string methodName, string controllerName, string actionName)
        {
            // Example message: "OnActionExecuting controller:Orders action:Get"; the service
            // provider is resolved again on every call.
            string logMessage = methodName + " controller:" + controllerName + " action:" + actionName;
            PluginContainer.GetService<IServiceProvider>().Logger.Info(this.ClassType, logMessage);
        }
    }
}
