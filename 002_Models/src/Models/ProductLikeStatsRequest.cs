/*
 * Request model with a start time, an end time and a count, all marked Required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductLikeStatsRequest
    {
        [Required]
        public DateTime Start { get; set; }

        [Required]
        public DateTime End { get; set; }

        [Required]
        public int Count { get; set; }
    }
}
