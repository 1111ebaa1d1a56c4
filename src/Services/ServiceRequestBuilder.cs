/*
 * Wraps the service request endpoints on IRestQuery. Each method picks an ApiPath entry and an
 * HTTP method, builds any query filter, and returns the query's Task without awaiting it.
 */
using System.Collections.Generic;
using CaltaNia.Helpers;
using System.Threading.Tasks;
using System.Net.Http;
using CaltaNia.Models;
using CaltaNia.Interfaces;
using System.Collections.ObjectModel;

namespace CaltaNia.Services
{
    public class ServiceRequestBuilder:BaseBuilder
    {
        public ServiceRequestBuilder(IRestQuery restQuery)  : base(restQuery) { }

     
        /// <summary>
        /// dates must not be null, because its properties are read while building the filter; the
        /// same object is also passed on as the request content argument.
        /// </summary>
        public Task<ApiResponse<ObservableCollection<ServiceRequest>>> GetServiceRequest(ServiceRequestParams dates, bool forceRefresh = false)
        {
            var filter = new Dictionary<string, string>
{
    { "DateFrom", dates.DateFrom },
    { "DateTo", dates.DateTo }
};
            // The value of forceRefresh is passed on to the query, so a caller can ask for a fresh
            // fetch.
            return RestQuery.ExecuteAsync<ObservableCollection<ServiceRequest>>(ApiPath.ServiceRequests.GetServiceRequests, HttpMethod.Get, dates, false, filter, forceRefresh);
        }
        public Task<ApiResponse<bool>> CreateServiceRequest(ServiceRequestForCreate content)
        {

            // Posts content with the query's remaining arguments left at their defaults, and reads
            // the result as bool.
            return RestQuery.ExecuteAsync<bool>(ApiPath.ServiceRequests.CreateServiceRequest, HttpMethod.Post, content);
        }

        public Task<ApiResponse<ObservableCollection<SrType>>> GetServiceRequestType()
        {

            return RestQuery.ExecuteAsync<ObservableCollection<SrType>>(ApiPath.ServiceRequests.GetServiceRequestTypes, HttpMethod.Get);
        }

        public Task<ApiResponse<ServiceRequestFiles>> GetServiceRequestFilesAsync(string serviceRequestId)
        {
            var filter = new Dictionary<string, string>
            {
                { "serviceRequestId", serviceRequestId ?? "" },              
            };
            return RestQuery.ExecuteAsync<ServiceRequestFiles>(ApiPath.ServiceRequests.GetServiceRequestFiles, HttpMethod.Get,null, false, filter);
        }
    }
}
