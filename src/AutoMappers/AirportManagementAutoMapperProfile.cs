/*
 * Registers AutoMapper maps that turn airports, runways, QFUs, Airbus QFUs, Bombardier QFUs and
 * obstacles, and the snapshots of each, into their cache items. Entity maps copy members with
 * matching names, including Id. Each snapshot map redirects the cache item's Id to the id of the
 * entity the snapshot was taken from, so cache items from either source are keyed by the entity's
 * id.
 */
using AutoMapper;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.AirportManagement.Bombardier.Caching;

namespace IxbeRio.AirportManagement.AutoMappers;

public class AirportManagementAutoMapperProfile : Profile
{
    public AirportManagementAutoMapperProfile()
    {
        CreateMap<Airport, AirportCacheItem>();
        CreateMap<AirportSnapshot, AirportCacheItem>()
            .ForMember(dest => dest.Id,
                opt
                    =>
                {
                    // For example, a snapshot with Id S and AirportId A gives a cache item whose
                    // Id is A, not S.
                    opt.MapFrom(src => src.AirportId);
                })
            ;

        CreateMap<Runway, RunwayCacheItem>();
        CreateMap<RunwaySnapshot, RunwayCacheItem>()
            .ForMember(dest => dest.Id,
                opt
                    =>
                {
                    opt.MapFrom(src => src.RunwayId);
                })
            ;

        CreateMap<Qfu, QfuCacheItem>();
        CreateMap<QfuSnapshot, QfuCacheItem>()
            .ForMember(dest => dest.Id,
                opt
                    =>
                {
                    // Unlike the other snapshots, the QFU snapshot's source id is nullable and is
                    // unwrapped with .Value here.
                    opt.MapFrom(src => src.QfuId!.Value);
                })
            ;

        CreateMap<AirbusQfu, AirbusQfuCacheItem>();
        CreateMap<AirbusQfuSnapshot, AirbusQfuCacheItem>()
            .ForMember(dest => dest.Id,
                opt
                    =>
                {
                    opt.MapFrom(src => src.AirbusQfuId);
                })
            ;

        CreateMap<BombardierQfu, BombardierQfuCacheItem>();
        CreateMap<BombardierQfuSnapshot, BombardierQfuCacheItem>()
            .ForMember(dest => dest.Id,
                opt
                    =>
                {
                    opt.MapFrom(src => src.BombardierQfuId);
                })
            ;

        CreateMap<Obstacle, ObstacleCacheItem>();
        CreateMap<ObstacleSnapshot, ObstacleCacheItem>()
            .ForMember(dest => dest.Id,
                opt
                    =>
                {
                    opt.MapFrom(src => src.ObstacleId);
                })
            ;
    }
}
